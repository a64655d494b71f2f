/*
 * Handles the end of a content download for the channel view. A failed download is only logged.
 * Otherwise the downloads list is told the download finished, the matching content item is
 * refreshed from the finished content, and its parameters are fetched again. The changes to that
 * item are then applied on the WPF dispatcher.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using AVAIL.Infrastructure.Interfaces;
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Extensions;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Avail.UI.Properties;
using Avail.UI;

namespace Avail.UI.Presenters
{
    public partial class ChannelPresenter : PresenterBase<ChannelView, ChannelSelectedViewModel>, IStatusMessageProvider, IStatusProvider
    {
       
        /// <summary>
        /// This is an async void event handler, so an exception would not reach the caller; the
        /// surrounding try/catch logs it instead.
        /// </summary>
        private async void DownloadFinished(object sender, DownloadRequestFinishedEventArgs args)
        {
            try
            {
                if (args.Error != null)
                {
                    LOG.Error($"DownloadFinished Error: {args.Content.Avaid} - {args.Error.Message}");
                    return;
                }
                // With no channel selected, the method returns before ViewModel.Downloads is told,
                // so that list is not updated.
                if (ViewModel.CurrentChannel == null)
                    return;
                // The item is found by comparing each content Id, as a string, with
                // args.RequestId. When nothing matches, the downloads list is still updated but no
                // item is refreshed.
                var contentVM = this.ViewModel.CurrentChannel?.ContentList?.FirstOrDefault(x => x.Id.ToString() == args.RequestId);
                ViewModel.Downloads.DownloadFinished(args);
                if (contentVM != null)
                {
                    contentVM.Update(args.Content);

                    // on download completion, update the parameters of the content
                    var parameters = await ParameterService.GetParametersAsync(ViewModel.CurrentChannel.Channel, contentVM.Content.Id);
                    
                    //dispatcher to set parameters in the UI thread
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        contentVM.SetParameters(parameters, ViewModel.CurrentChannel);
                        // IsDownloading is cleared only for a matched item, and only after its new
                        // parameters are set.
                        contentVM.IsDownloading = false;
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"DownloadFinished Exception: {ex}");
            }

        }             
    }
}
