/*
 * Base for page view models that chains the OnEnter overloads downward, from three arguments to
 * one to none, so a page overrides only the level whose arguments it needs.
 */
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Navigation
{
	/// <summary>
	/// Wrapper around viewmodel base class.
	/// </summary>
	abstract class PageViewModelBase : ViewModelBase, IPage
	{
		public abstract string ID { get; }

        public virtual void OnEnter()
        {
        }
        public virtual void OnEnter(IPage source)
        {
             OnEnter();
        }
        public virtual void OnEnter(IPage source, object state)
        {
            OnEnter(source);
        }
		public virtual void OnLeave(IPage target)
		{
		}
	}
}
