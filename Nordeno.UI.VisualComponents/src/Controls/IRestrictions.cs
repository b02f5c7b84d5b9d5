/*
 * Contract for text input limits: maximum length, allowed characters and paste reformatting.
 */
namespace Nordeno.UI.VisualComponents.Controls
{
    public interface IRestrictions
    {
        int MaximumLength { get; }

        string FormatOnPaste(string value);

        bool IsCharacterAllowed(char c);
    }
}
