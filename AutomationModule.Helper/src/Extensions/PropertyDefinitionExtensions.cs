/*
 * Maps a property definition with nested "unit" and "value" sub-properties to a UnitDescription.
 * The title becomes Name, the unit's default value becomes the Unit text, and the value's step and
 * bounds are copied across.
 */
using AutomationModule.Helper.Model;

namespace AutomationModule.Helper.Extensions;

public static class PropertyDefinitionExtensions
{
    public static UnitDescription ToValueWithUnit(this PropertyDefinition propertyDefinition)
    {
        // The unit entry's Default must be non-null, because ToString is called on it.
        return new UnitDescription
               {
                   Description = propertyDefinition.Description,
                   Name = propertyDefinition.Title,
                   Unit = propertyDefinition.Properties["unit"].Default.ToString(),
                   MultipleOf = propertyDefinition.Properties["value"].MultipleOf,
                   Maximum = propertyDefinition.Properties["value"].Maximum,
                   Minimum = propertyDefinition.Properties["value"].Minimum,
                   ExclusiveMinimum = propertyDefinition.Properties["value"].ExclusiveMinimum,
                   ExclusiveMaximum = propertyDefinition.Properties["value"].ExclusiveMaximum
               };
    }
}
