using System;

namespace AutomationModule.Helper.UiSync
{
    public interface IMessageDialogBehaviour
    {
        string Title { get; }
        string Description { get; }
        (string buttonDescription, Action clickAction)? AbuttonDescription { get; }
        (string buttonDescription, Action clickAction)? BbuttonDescription { get; }
        (string buttonDescription, Action clickAction)? CbuttonDescription { get; }
    }
}
