/*
 * Settings for a numeric input control: seed, current value, a name, and bounds.
 */
namespace AutomationModule.Helper.Model
{
    public interface INumericUpDownControl
    {
        double Seed { set; get; }
        double Value { set; get; }
        /// <summary>
        /// Inclusive and exclusive bounds form separate nullable pairs, so each bound can be left
        /// unset on its own.
        /// </summary>
        double? Minimum { set; get; }
        double? Maximum { set; get; }
        double? ExclusiveMinimum { set; get; }
        double? ExclusiveMaximum { set; get; }
        string Name { set; get; }
    }
}
