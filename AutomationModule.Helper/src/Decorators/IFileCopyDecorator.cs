/*
 * Names another kind of closing decorator; it adds no members to IClosingDecorator.
 */
namespace AutomationModule.Helper.Decorators;

public interface IFileCopyDecorator : IClosingDecorator
{
}
