/*
 * Behavior that lets a window be dragged by pressing the left mouse button anywhere on it that
 * does not handle the press itself.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Nordeno.UI.VisualComponents.Behaviors
{
    /// <summary>
    /// Represents an instance of attached DragMove.
    /// When attached to a MainWindow, it allows dragging that window.
    /// <example>
    /// <code><![CDATA[
    /// <interactivity:Interaction.Behaviors>
    ///     <behaviors:DragMove />
    /// </interactivity:Interaction.Behaviors>
    /// ]]></code>
    /// </example>
    /// </summary>
    public class DragMove : Behavior<Window>
    {
        public DragMove()
        {
        }
        protected override void OnAttached()
        {
            // Subscribed on attach and removed on detach, so a detached behavior no longer moves
            // the window.
            this.AssociatedObject.MouseLeftButtonDown += this.MouseDown;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseLeftButtonDown -= this.MouseDown;
            base.OnDetaching();
        }

        private void MouseDown(object sender, MouseButtonEventArgs args)
        {
            var window = sender as Window;
            if (window == null)
                return;

            ResizeMode resizemode = window.ResizeMode;
            // When Snapping is false and the window can resize, resizing is switched off for the
            // duration of the drag so the system's edge snapping does not act on it; NoResize
            // windows are left untouched.
            bool doResizing = (this.Snapping == false && resizemode != ResizeMode.NoResize);

            if (doResizing)
            {
                window.ResizeMode = ResizeMode.NoResize;
                window.UpdateLayout();
            }

            // Window.DragMove returns only when the mouse button is released, so the original
            // ResizeMode is restored after the drag ends.
            window.DragMove();

            if (doResizing)
            {
                window.ResizeMode = resizemode;
                window.UpdateLayout();
            }
        }

        public bool Snapping { get; set; } = false;
    }
}
