using System;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The downloads side panel: every download started in the app, its progress and its end.
    /// </summary>
    public class DownloadsPanelPresenter : SidePanelPresenterBase<DownloadsView, DownloadsViewModel>
    {
        private ICommand _clearDownloadsCommand;

        public DownloadsPanelPresenter(IErrorCodeMapService errorCodeMapService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.Downloads;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            DownloadsPanelCommands.ClearDownloadsCommand.Register(_clearDownloadsCommand = new RelayCommand(ViewModel.ClearDownloads));
        }

        public override void UnregisterCommands()
        {
            DownloadsPanelCommands.ClearDownloadsCommand.Unregister(_clearDownloadsCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<DownloadStart>().Subscribe(DownloadStartHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<DownloadProgressChanged>().Subscribe(ViewModel.UpdateProgress, ThreadOption.UIThread);
            EventAggregator.GetEvent<DownloadFinished>().Subscribe(ViewModel.DownloadFinished, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<DownloadStart>().Unsubscribe(DownloadStartHandler);
            EventAggregator.GetEvent<DownloadProgressChanged>().Unsubscribe(ViewModel.UpdateProgress);
            EventAggregator.GetEvent<DownloadFinished>().Unsubscribe(ViewModel.DownloadFinished);
        }

        private void DownloadStartHandler(DownloadStartEventArgs args)
        {
            try
            {
                ViewModel.AddDownload(null, args);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
