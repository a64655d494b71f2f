/*
 * Keeps the preview side panel in step with content selection. PreSelectionChange clears the
 * preview and sets busy, and SelectionChange loads a single selected item and clears busy.
 * Deselection, panel collapse and reset events each clear the preview and busy state. _isOpen, set
 * by OnLoad and OnUnload, decides whether a loaded selection is reported to analytics.
 * TrackAnalytics fills the event's source mode, category, channel and palette from the
 * application's current main region mode.
 */
using Avail.UI.ViewModels;
using Avail.UI.Views.SidePanelViews;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Hydrogen.Net.Core.Events;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.SidePanelEvents;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using System;
using System.Linq;
using System.Windows.Threading;

namespace Avail.UI.Presenters
{
    internal class ContentPreviewPresenter : SidePanelPresenterBase<ContentPreviewView, ContentPreviewViewModel>
    {
        public IAnalyticsService AnalyticsService { get; set; }

        /// <summary>
        /// True between OnLoad and OnUnload; selections that arrive while the panel is unloaded
        /// still update the view model but are not tracked.
        /// </summary>
        private bool _isOpen;

        public ContentPreviewPresenter(IErrorCodeMapService errorCodeMapService, IAnalyticsService analyticsService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.Preview;
            AnalyticsService = analyticsService;
            OnInitialize();
        }
        public override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<PreSelectionChange>().Subscribe(PreSelectionChangeHandler);
            EventAggregator.GetEvent<SelectionChange>().TrySubscribe(SelectionChangeHandler);
            EventAggregator.GetEvent<SidePanelCollapseEvent>().Subscribe(SidePanelCollapseHandler);
            EventAggregator.GetEvent<DeselectionChange>().Subscribe(ContentDeselectionChangeHandler);
            EventAggregator.GetEvent<ResetEvent>().Subscribe(ResetEventHandler);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<PreSelectionChange>().Unsubscribe(PreSelectionChangeHandler);
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(SelectionChangeHandler);
            EventAggregator.GetEvent<SidePanelCollapseEvent>().Unsubscribe(SidePanelCollapseHandler);
            EventAggregator.GetEvent<DeselectionChange>().Unsubscribe(ContentDeselectionChangeHandler);
            EventAggregator.GetEvent<ResetEvent>().Unsubscribe(ResetEventHandler);
        }

        public override void OnLoad()
        {
            _isOpen = true;
            base.OnLoad();
        }

        public override void OnUnload()
        {
            _isOpen = false;
            base.OnUnload();
        }

        /// <summary>
        /// Clears the old preview before the new selection arrives and marks the panel busy; the
        /// busy flag is cleared in the finally block of SelectionChangeHandler or of the other
        /// reset handlers.
        /// </summary>
        private void PreSelectionChangeHandler()
        {
            try
            {
                ViewModel.ResetContent(PreviewResetSenderEnum.UserInitiated);
                SetBusy();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// SetNotBusy runs in finally even for an empty or multi-item selection. In that case, if
        /// PreSelectionChange came first, the preview stays in its reset state.
        /// </summary>
        private void SelectionChangeHandler(ContentSelectionArgs obj)
        {
            try
            {
                var content = obj.content;
                if (content.Count() == 1)
                {                    
                    var targetContentModel = content.ElementAt(0);
                    ViewModel.SetContent(targetContentModel);
                    
                    if (this._isOpen)
                    {
                        // Track Analytics
                        TrackAnalytics("Preview", "Channel", 
                            targetContentModel.DisplayTitle, 
                            content: targetContentModel);
                    }
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private void ContentDeselectionChangeHandler()
        {
            try
            {
                ViewModel.ResetContent(PreviewResetSenderEnum.UserInitiated);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// The event payload is ignored; the PanelInitiated sender tells the view model that the
        /// reset came from the panel rather than the user.
        /// </summary>
        private void SidePanelCollapseHandler(dynamic obj)
        {
            try
            {
                ViewModel.ResetContent(PreviewResetSenderEnum.PanelInitiated);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                SetNotBusy();
            }
        }
        private void ResetEventHandler(ResetEventArgs args)
        {
            try
            {
                // The reset sender is taken from the event arguments, so the publisher decides how
                // the reset is reported.
                ViewModel.ResetContent(args.resetSender);
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Core Analytics Tracking function
        /// </summary>
        private void TrackAnalytics(string action, string category, string label = null,
           int? value = 1, IContent content = null, IChannel channel = null, Palette palette = null, string sourceMode = null)
        {
            // The category and sourceMode arguments are always overwritten here. Channel or
            // palette is filled only in Home or Palette mode. For example, in Palette mode the
            // category becomes "Palette" and palette becomes ApplicationContext.Palette, while
            // channel keeps the caller's value. Search and any other mode give identical values.
            switch (ApplicationContext.MainRegionMode)
            {
                case MainRegionMode.Home:
                    sourceMode = "Channels";
                    category = "Channel";
                    channel = ApplicationContext.Channel;
                    break;
                case MainRegionMode.Palette:
                    sourceMode = "Palette";
                    category = "Palette";
                    palette = ApplicationContext.Palette;
                    break;
                case MainRegionMode.Search:
                    sourceMode = "Global Search";
                    category = "Global Channel";
                    break;
                default:
                    sourceMode = "Global Search";
                    category = "Global Channel";
                    break;
            }

            var eventActivity = new AvailEventActivity(action, category, label, value)
            {
                SourceMode = sourceMode,
                Channel = channel,
                Palette = palette,
                Content = content
            };

            AnalyticsService.Track(eventActivity);        
        }

        /// <summary>
        /// Same guarded pattern as the details panel: an early return when already busy, then a
        /// request for WPF to re-evaluate CanExecute.
        /// </summary>
        public void SetBusy(bool isLoading = false)
        {
            if (ViewModel.IsBusy)
                return;

            ViewModel.IsBusy = true;
            ViewModel.IsLoading = isLoading;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        public void SetNotBusy()
        {
            if (!ViewModel.IsBusy)
                return;

            // Marshalled to the view's dispatcher at Render priority, and blocks until applied, so
            // handlers raised off the UI thread can still clear the flags.
            View.Dispatcher.Invoke(() =>
            {
                ViewModel.IsBusy = false;
                ViewModel.IsLoading = false;
            }, DispatcherPriority.Render);

            
        }
    }
}
