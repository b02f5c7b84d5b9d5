/*
 * Names one kind of closing decorator; it adds no members to IClosingDecorator.
 */
namespace AutomationModule.Helper.Decorators;

public interface ICloseFullApplicationDecorator : IClosingDecorator
{
}
