/*
 * Routes actions to one WPF dispatcher recorded as the UI dispatcher, so code on other threads can
 * work with WPF objects that this dispatcher owns. Initialize must run on the UI thread before
 * either method is called; otherwise UIDispatcher is null. Each method compares the calling
 * thread's dispatcher with the stored one. It then either runs the action inline or hands it to
 * the UI dispatcher.
 */
namespace Bootstrapper
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Threading;

    /// <summary>
    /// Provides support for WPF dispatchers.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Gets the UI dispatcher.
        /// </summary>
        /// <value>The UI dispatcher.</value>
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Executes an action on the UI thread. If this method is called from the UI thread, the action is executed immendiately. If the method is called from another thread, the action will be enqueued on the UI thread's dispatcher and executed asynchronously.
        /// For additional operations on the UI thread, you can get a reference to the UI thread dispatcher with UIDispatcher property.
        /// </summary>
        /// <param name="action">The action that will be executed on the UI thread.</param>
        public static void CheckInvokeOnUI(Action action)
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher for a thread that has none, so on
            // any other thread this comparison is unequal. Invoke blocks the caller until the
            // action has finished on the UI thread, so values the action assigns are visible on
            // return.
            if (Dispatcher.CurrentDispatcher != UIDispatcher)
                UIDispatcher.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Executes an action on the UI thread asynchronously. If this method is called from the UI thread, the action is executed immendiately.
        /// For additional operations on the UI thread, you can get a reference to the UI thread dispatcher with UIDispatcher property.
        /// </summary>
        /// <param name="action">The action that will be executed on the UI thread.</param>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            // BeginInvoke queues the action and returns at once, so the caller cannot rely on the
            // action's effects right after this call.
            if (Dispatcher.CurrentDispatcher != UIDispatcher)
                UIDispatcher.BeginInvoke(action);
            else
                action();
        }

        /// <summary>
        /// This method should be called once on the UI thread to ensure that the <see cref="UIDispatcher"/> property is initialized. In a Silverlight application, call this method in the Application_Startup event handler, after the MainPage is constructed. In WPF, call this method on the static App() constructor. In WP7, call it in the static PhoneApplicationService constructor.
        /// </summary>
        public static void Initialize()
        {
            // Whichever thread calls this becomes the UI thread, and a later call from another
            // thread replaces it.
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }
    }
}
