/*
 * A side panel item that hosts a lens page and is built either for a channel or for a palette.
 * Each constructor copies the lens base URL and help URL, then subscribes to the selection-change
 * event that fits its source. Those handlers write the current selection into LensContext or
 * LensContent for the lens page to read. A refresh request republishes HasChanges for the channel,
 * a loaded document clears IsBusy, and closing is allowed unless a hosted LensBrowser says it
 * cannot close.
 */
using System;
using System.Windows;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.UI.Controls;
using Avail.UI.Lenses;
using Avail.UI.Views;
using static Hydrogen.Net.Core.Events.ChannelEvents;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.PaletteEvents;

namespace Avail.UI.ViewModels
{
    public class LensSidePanelItemViewModel : SidePanelItemViewModel
    {
        private readonly LensModel _lensModel;
        /// <summary>
        /// Set only by the channel constructor and left null when the item is built for a palette.
        /// </summary>
        private readonly IChannel _channel;
        /// <summary>
        /// Set only by the palette constructor and left null when the item is built for a channel.
        /// </summary>
        private readonly Palette _palette;

        public LensContent LensContent { get; set; }

        public LensContext LensContext { get; set; } = new LensContext();

        public string Address { get; internal set; }

        public Guid LensId => _lensModel.Id;

        public LensSidePanelItemViewModel(LensModel lensModel, IChannel channel)
        {
            _channel = channel;
            _lensModel = lensModel;
            
            Address = _lensModel.BaseUrl;
            HelpUrl = _lensModel.HelpUrl;

            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ChannelEvents.SelectionChange>().TrySubscribe(ChannelSelectionChangeHandler);
            // The selected content goes to the lens page as it changes.
            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ContentEvents.SelectionChange>().TrySubscribe(ContentSelectionChangeHandler);
        }
       
        /// <summary>
        /// Subscribes only to palette selection, so channel and content changes never reach this
        /// item, and _channel is left null here.
        /// </summary>
        public LensSidePanelItemViewModel(LensModel lensModel, Palette palette)
        {
            _palette = palette;
            _lensModel = lensModel;
            
            Address = _lensModel.BaseUrl;
            HelpUrl = _lensModel.HelpUrl;

            EventAggregator.GetEvent<Hydrogen.Net.Core.Events.PaletteEvents.SelectionChange>().TrySubscribe(PaletteSelectionChangeHandler);
        }

        private void ChannelSelectionChangeHandler(IChannel channel)
        {
            // An exception, such as one from a null channel, is logged instead of thrown, and any
            // context fields already written stay in place.
            try
            {
                LensContext.ChannelId = channel.Id.ToString();
                LensContext.ChannelName = channel.Name;
                LensContext.Type = "channel";
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }
        
        private void PaletteSelectionChangeHandler(SelectionChangeEventArgs args)
        {
            try
            {
                // Selections that open a new window are ignored, so the context keeps the
                // previously selected palette.
                if (!args.IsNewWindow)
                {
                    LensContext.PaletteId = args.Palette.Id.ToString();
                    LensContext.Type = "palette";
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void ContentSelectionChangeHandler(ContentSelectionArgs obj)
        {
            try
            {
                // Each pass replaces LensContent, so only the last item survives; for example,
                // three selected items leave the ContentId of the third, and an empty selection
                // keeps the previous value.
                foreach (var contentItem in obj.content)
                {
                    LensContent = new LensContent
                    {
                        ContentId = contentItem.Id.ToString()
                    };
                }
                // LensContent is a plain auto-property, so this explicit notice is the only one
                // bindings get, and it is raised even when nothing changed.
                NotifyPropertyChanged(nameof(LensContent));
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        internal void OnRequestRefresh(object sender, EventArgs e)
        {
            EventAggregator.GetEvent<HasChanges>().Publish(_channel);
        }

        internal void OnDocumentLoaded(object sender, EventArgs e)
        {
            IsBusy = false;
        }

        public override bool VerifyCanClose()
        {
            var allowClose = true;

            // Any content other than a LensBrowser, including null, allows closing.
            switch (Content)
            {
                case LensBrowser view:
                {
                    allowClose = view.CanClose;
                    break;
                }
            }

            return allowClose;
        }
    }
}
