/*
 * Base class for presenters whose view is a WPF Window shown modally. ShowDialog makes the parent
 * window the owner and blocks until the dialog closes. The window's Closed event is hooked and
 * unhooked along with the other view events, so closing the dialog by any route unregisters its
 * commands. If the view is not a Window, these paths throw ArgumentException.
 */
using System;
using Avail.UI.Interfaces;

namespace Avail.UI.Presenters
{
    public abstract class DialogPresenterBase<TView, TViewModel> : PresenterBase<TView, TViewModel> where TView : IView where TViewModel : IViewModel
    {
        public DialogPresenterBase(AVAIL.Infrastructure.Interfaces.IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
        }

        public bool? ShowDialog(System.Windows.Window parent)
        {
            var window = View as System.Windows.Window;

            if (window == null)
                throw new ArgumentException("View is not of type Window");

            // The owner keeps the dialog in front of its parent window.
            window.Owner = parent;

            return window.ShowDialog();
        }

        #region Hooking up of events from View Model To Presenter
        protected override void RegisterEventsFromViewToPresenter()
        {
            base.RegisterEventsFromViewToPresenter();

            RegisterEventsFromViewToPresenterImpl();
        }

        private void RegisterEventsFromViewToPresenterImpl()
        {
            if (!(View is System.Windows.Window window))
                throw new ArgumentException("View is not of type Window");

            window.Closed += Window_Closed;
        }

        protected override void UnRegisterEventsFromViewToPresenter()
        {
            base.UnRegisterEventsFromViewToPresenter();

            UnRegisterEventsFromViewToPresenterImpl();
        }

        private void UnRegisterEventsFromViewToPresenterImpl()
        {
            if (!(View is System.Windows.Window window))
                throw new ArgumentException("View is not of type Window");

            window.Closed -= Window_Closed;
        }

        /// <summary>
        /// This handler pairs with the RegisterCommands of subclasses, so command handlers are not
        /// left registered after the dialog closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            UnregisterCommands();
        }
        #endregion

        /// <summary>
        /// Closing the window raises Closed, which triggers the command unregistration in
        /// Window_Closed.
        /// </summary>
        public void Close()
        {
            (View as System.Windows.Window).Close();
        }
    }
}
