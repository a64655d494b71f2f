/*
 * Base for presenters whose view is a WPF Window shown modally. When the window closes, its Closed
 * handler unregisters the presenter's commands. That handler is attached and detached alongside
 * the base class's own view event wiring. If the view is not a Window, showing the dialog or
 * wiring its events throws ArgumentException.
 */
using System;
using System.Windows;
using AVAIL.UI.Core;

namespace Avail.RevitPlugin.UI.Presenters
{
    public abstract class DialogPresenterBase<TView, TViewModel> : PresenterBase<TView, TViewModel>
        where TView : IView
        where TViewModel : IViewModel
    {
        public bool? ShowDialog(Window parent)
        {
            if (!(View is Window window)) throw new ArgumentException("View is not of type Window");

            // The owner is set before ShowDialog so the dialog stays above the parent window; the
            // call blocks until the window closes and then returns its DialogResult.
            window.Owner = parent;
            return window.ShowDialog();
        }

        protected override void RegisterEventsFromViewToPresenter()
        {
            base.RegisterEventsFromViewToPresenter();

            RegisterEventsFromViewToPresenterImpl();
        }

        private void RegisterEventsFromViewToPresenterImpl()
        {
            if (!(View is Window window)) throw new ArgumentException("View is not of type Window");

            window.Closed += Window_Closed;
        }

        protected override void UnRegisterEventsFromViewToPresenter()
        {
            base.UnRegisterEventsFromViewToPresenter();

            UnRegisterEventsFromViewToPresenterImpl();
        }

        private void UnRegisterEventsFromViewToPresenterImpl()
        {
            if (!(View is Window window)) throw new ArgumentException("View is not of type Window");

            window.Closed -= Window_Closed;
        }

        private void Window_Closed(object? sender, EventArgs e)
        {
            UnregisterCommands();
        }

        /// <summary>
        /// Does nothing when the view is not a Window, unlike the methods above, which throw.
        /// </summary>
        public virtual void Close()
        {
            (View as Window)?.Close();
        }
    }
}
