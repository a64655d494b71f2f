using AVAIL.UI.Core;
using System;
using System.Windows;

namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// Base for presenters whose view must be a WPF Window; every window-specific hook throws
    /// ArgumentException when the view is any other IView.
    /// </summary>
    public abstract class DialogPresenterBase<TView, TViewModel> : PresenterBase<TView, TViewModel> where TView : IView where TViewModel : IViewModel
    {
        public bool? ShowDialog(Window parent)
        {
            if (View is not Window w)
            {
                throw new ArgumentException("View is not of type Window");
            }
            // Setting Owner before ShowDialog keeps the dialog above the parent and centred on it;
            // ShowDialog blocks until the window closes.
            w.Owner = parent;
            // Returns the window's DialogResult, which is null when the window is closed without
            // one being set.
            return w.ShowDialog();
        }

        #region View Events
        /// <summary> 
        /// We overriding the default registration, because we have to cast our view  
        /// to a Window and register for the default events, this way we will always  
        /// register them correctly 
        /// </summary>
        protected override void RegisterEventsFromViewToPresenter()
        {
            // Base registration runs first so the window-specific hooks are added on top of the
            // shared ones.
            base.RegisterEventsFromViewToPresenter();
            RegisterEventsFromViewToPresenterImpl();
        }

        /// <summary> 
        /// Anything we want to register specifically for the Window 
        /// Across all of the views 
        /// </summary> 
        private void RegisterEventsFromViewToPresenterImpl()
        {
            if (View is not Window w)
            {
                throw new ArgumentException("View is not of type Window");
            }
            // Closing the window releases the presenter's commands through Window_Closed.
            w.Closed += Window_Closed;
        }

        /// <summary> 
        /// Same as above but for un-registration 
        /// </summary>
        protected override void UnRegisterEventsFromViewToPresenter()
        {
            base.UnRegisterEventsFromViewToPresenter();
            UnRegisterEventsFromViewToPresenterImpl();
        }

        /// <summary> 
        /// Same as above, but for unregistration 
        /// </summary>
        private void UnRegisterEventsFromViewToPresenterImpl()
        {
            if (View is not Window w)
            {
                throw new ArgumentException("View is not of type Window");
            }
            // Removing the same handler that was added keeps a later registration from subscribing
            // it twice.
            w.Closed -= Window_Closed;
        }

        /// <summary> 
        /// Default handler for the Window.Closed event, all this does is call   
        /// UnregisterCommands. 
        /// </summary> 
        private void Window_Closed(object? sender, EventArgs e)
        {
            UnregisterCommands();
        }
        #endregion View Events

        /// <summary>
        /// Closes the window
        /// </summary>
        public virtual void Close()
        {
            (View as Window).Close();
        }
    }
}
