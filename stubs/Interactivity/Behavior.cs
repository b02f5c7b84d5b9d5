/*
 * Stand-in of the Blend SDK's System.Windows.Interactivity (not served here): the behavior base class
 * that Nordeno.UI.VisualComponents derives from, with only what it uses.
 */
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Behaviour added to an object of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
