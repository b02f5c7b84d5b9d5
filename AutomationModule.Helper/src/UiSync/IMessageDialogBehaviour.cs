/*
 * Describes a message dialog: a title, a description, and up to three optional buttons, each a
 * label paired with a click action.
 */
using System;

namespace AutomationModule.Helper.UiSync
{
    public interface IMessageDialogBehaviour
    {
        string Title { get; }
        string Description { get; }
        (string Description, Action ClickAction)? AbuttonDescription { get; }
        (string Description, Action ClickAction)? BbuttonDescription { get; }
        (string Description, Action ClickAction)? CbuttonDescription { get; }
    }
}
