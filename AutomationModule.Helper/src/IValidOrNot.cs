/*
 * Minimal contract that exposes a read-only validity flag for any implementing type.
 */
namespace AutomationModule.Helper
{
    public interface IValidOrNot
    {
        bool IsValid { get; }
    }
}
