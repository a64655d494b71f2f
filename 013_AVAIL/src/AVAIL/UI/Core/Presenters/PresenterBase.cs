using System;
using System.Windows;
using AVAIL.Infrastructure.Interfaces;
using Common.Logging;

namespace AVAIL.UI.Core.Presenters
{
    /// <summary>
    /// Pairs a view with its view model and runs the presenter's lifecycle. OnInitialize (called
    /// by the derived constructor) creates whichever of the two was not given, sets the view model
    /// as the view's DataContext and registers commands, events and the view's Loaded/Unloaded
    /// hooks, once. Loaded calls OnLoad and Unloaded calls OnUnload; Dispose undoes the
    /// registrations.
    /// </summary>
    public abstract class PresenterBase<TView, TViewModel> : IPresenter, IDisposable
        where TView : IView
        where TViewModel : IViewModel
    {
        protected static readonly ILog LOG = LogManager.GetLogger("AVAIL.UI.Core");

        private bool _isDisposed;

        protected PresenterBase()
        {
        }

        protected PresenterBase(IErrorCodeMapService errorCodeMapService)
        {
            ErrorCodeMapService = errorCodeMapService;
        }

        protected PresenterBase(TView view, TViewModel viewModel)
        {
            View = view;
            ViewModel = viewModel;
        }

        public IErrorCodeMapService ErrorCodeMapService { get; protected set; }

        public TView View { get; protected set; }

        public TViewModel ViewModel { get; protected set; }

        public bool IsInitialized { get; private set; }

        public bool IsLoaded { get; private set; }

        IView IPresenter.View => View;

        IViewModel IPresenter.ViewModel => ViewModel;

        public virtual void OnInitialize()
        {
            if (IsInitialized)
            {
                return;
            }

            if (View == null)
            {
                View = Activator.CreateInstance<TView>();
            }
            if (ViewModel == null)
            {
                ViewModel = Activator.CreateInstance<TViewModel>();
            }
            View.DataContext = ViewModel;

            IsInitialized = true;

            RegisterCommands();
            RegisterEvents();
            RegisterEventsFromViewToPresenter();
        }

        public virtual void OnLoad()
        {
            IsLoaded = true;
        }

        public virtual void OnUnload()
        {
            IsLoaded = false;
        }

        public virtual void RegisterCommands()
        {
        }

        public virtual void UnregisterCommands()
        {
        }

        /// <summary>
        /// Event aggregator subscriptions; UnregisterEvents must remove each of them.
        /// </summary>
        protected virtual void RegisterEvents()
        {
        }

        protected virtual void UnregisterEvents()
        {
        }

        protected virtual void RegisterEventsFromViewToPresenter()
        {
            if (View is FrameworkElement element)
            {
                element.Loaded += View_Loaded;
                element.Unloaded += View_Unloaded;
            }
        }

        protected virtual void UnRegisterEventsFromViewToPresenter()
        {
            if (View is FrameworkElement element)
            {
                element.Loaded -= View_Loaded;
                element.Unloaded -= View_Unloaded;
            }
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                OnLoad();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        private void View_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                OnUnload();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        public virtual void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            if (IsInitialized)
            {
                UnRegisterEventsFromViewToPresenter();
                UnregisterEvents();
                UnregisterCommands();
            }
        }
    }
}
