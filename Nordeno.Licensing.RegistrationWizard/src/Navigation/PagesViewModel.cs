/*
 * Holds wizard pages keyed by ID and switches between them. NavigateTo looks up a page, calls
 * OnLeave on the old page, sets Current, then calls OnEnter with the previous page and the state.
 * Every Current assignment raises CurrentChanged and then PropertyChanged.
 */
using Nordeno.UI.MVVM;
using System;
using System.Collections.Generic;

namespace Nordeno.Licensing.RegistrationWizard.Navigation
{
    class PagesViewModel : ViewModelBase, IPageNavigation
    {
        private readonly Dictionary<string, IPage> _pages = new Dictionary<string, IPage>();
        private IPage _current;
        private event EventHandler<IPage> _currentChanged;

        /// <summary>
        /// Add a single page.
        /// </summary>
        public T AddPage<T>(T page, bool makeCurrent = false)
            where T : IPage
        {
            // A page whose ID is already present replaces the earlier one. Making it current here
            // sets Current directly, so no OnLeave or OnEnter is called.
            _pages[page.ID] = page;

            if (makeCurrent)
                Current = page;

            return page;
        }

        public void NavigateTo(string id, object state = null)
        {
            IPage page;
            // Unknown IDs are ignored.
            if (_pages.TryGetValue(id, out page))
                NavigateTo(page, state);
        }

        private void NavigateTo(IPage page, object state)
        {
            var previous = Current;

            if (page == previous)
            {
                System.Console.WriteLine("Already on page, doing nothing effectively.");
                return;
            }

            // The old page learns its target before the switch; the null check covers navigating
            // when no page is current yet.
            Current?.OnLeave(page);

            Current = page;

            Current?.OnEnter(previous, state);
        }
        
        public IPage Current
        {
            get { return _current; }
            set
            {
                _current = value;

                _currentChanged?.Invoke(this, _current);
                RaisePropertyChanged(nameof(Current));
            }
        }

        public event EventHandler<IPage> CurrentChanged
        {
            add { _currentChanged += value; }
            remove { _currentChanged -= value; }
        }
    }
}
