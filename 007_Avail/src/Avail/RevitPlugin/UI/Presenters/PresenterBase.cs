/*
 * Runs presenter callbacks on the thread that owns the view, and logs any exception instead of
 * letting it escape. Invoke and InvokeAsync check whether the caller owns the view's dispatcher.
 * If it does not, they queue the callback on that dispatcher at ContextIdle priority; if it does,
 * they run it directly. Try runs a callback on the current thread. StirUI briefly opens and closes
 * a hidden tooltip.
 */
#nullable disable
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AVAIL.Infrastructure.Interfaces;
using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace Avail.RevitPlugin.UI.Presenters
{
    public abstract class PresenterBase<TView, TViewModel> : AVAIL.UI.Core.Presenters.PresenterBase<TView, TViewModel> where TView : AVAIL.UI.Core.IView
        where TViewModel : AVAIL.UI.Core.IViewModel
    {
        /// <summary>
        /// Each closed generic type gets its own static field, but every one asks for the same
        /// logger name.
        /// </summary>
        protected static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public PresenterBase()
        {
        }

        public PresenterBase(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
        }


        public delegate void InvokeFunction();

        public void Invoke(InvokeFunction func)
        {
            try
            {
                var accessDenied = false;
                // If View is not a FrameworkElement, func is never called and nothing is logged.
                if (this.View is FrameworkElement fe)
                {
                    try
                    {
                        // VerifyAccess throws InvalidOperationException when the current thread
                        // does not own the dispatcher, and the catch turns that into a flag.
                        fe.Dispatcher.VerifyAccess();
                    }
                    catch (InvalidOperationException)
                    {
                        accessDenied = true;
                    }

                    if (accessDenied)
                    {
                        // This blocks until func has run on the UI thread. Any exception it throws
                        // comes back through Invoke and is logged by the outer catch.
                        fe.Dispatcher.Invoke(() => func.Invoke(), DispatcherPriority.ContextIdle);
                    }
                    else
                    {
                        func.Invoke();
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        public async Task InvokeAsync(InvokeFunction func)
        {
            try
            {
                var accessDenied = false;

                if (this.View is FrameworkElement fe)
                {
                    try
                    {
                        fe.Dispatcher.VerifyAccess();
                    }
                    catch (InvalidOperationException)
                    {
                        accessDenied = true;
                    }

                    if (accessDenied)
                    {
                        // An exception from func is rethrown at this await and logged below.
                        await fe.Dispatcher.InvokeAsync(() => func.Invoke(), DispatcherPriority.ContextIdle);
                    }
                    else
                    {
                        func.Invoke();
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// This does no dispatcher check, so callers must already be on a suitable thread.
        /// </summary>
        public void Try(InvokeFunction func)
        {
            try
            {
                func.Invoke();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        ///     Shows that the UI has altered something in the model.
        ///     Alterations made on the UI side need to make the UI <c>Dirty</c> to indicate that
        ///     there are unsaved changes.
        /// </summary>
        public void StirUI()
        {
            try
            {
                var tooltip = new ToolTip { Content = string.Empty, Visibility = Visibility.Hidden };
                // The Opened handler closes the tooltip as soon as it opens.
                tooltip.Opened += (o, _) => (o as ToolTip).IsOpen = false;
                tooltip.IsOpen = true;
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
