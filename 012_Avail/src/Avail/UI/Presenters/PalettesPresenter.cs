using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Services;
using static Hydrogen.Net.Core.Events.PaletteEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The palettes home: every palette of the user; opens one in the main window or a new one.
    /// </summary>
    public class PalettesPresenter : PresenterBase<PalettesMainView, PalettesMainViewModel>
    {
        private readonly IPaletteService _paletteService;

        private ICommand _navigateToSinglePaletteCommand;
        private ICommand _navigateToMainPalettesCommand;
        private ICommand _openNewWindowPaletteCommand;

        public PalettesPresenter(IErrorCodeMapService errorCodeMapService, IPaletteService paletteService) : base(errorCodeMapService)
        {
            _paletteService = paletteService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            PaletteCommands.NavigateToSinglePaletteCommand.Register(_navigateToSinglePaletteCommand = new RelayCommand<Palette>(palette => SelectPalette(palette, false)));
            PaletteCommands.OpenNewWindowPaletteCommand.Register(_openNewWindowPaletteCommand = new RelayCommand<Palette>(palette => SelectPalette(palette, true)));
            PaletteCommands.NavigateToMainPalettesCommand.Register(_navigateToMainPalettesCommand = new RelayCommand(async () => await LoadPalettes()));
        }

        public override void UnregisterCommands()
        {
            PaletteCommands.NavigateToSinglePaletteCommand.Unregister(_navigateToSinglePaletteCommand);
            PaletteCommands.OpenNewWindowPaletteCommand.Unregister(_openNewWindowPaletteCommand);
            PaletteCommands.NavigateToMainPalettesCommand.Unregister(_navigateToMainPalettesCommand);
        }

        public override async void OnLoad()
        {
            base.OnLoad();
            await LoadPalettes();
        }

        public async Task LoadPalettes()
        {
            try
            {
                var palettes = await _paletteService.GetPalettesAsync();
                ViewModel.Palettes.Clear();
                foreach (var palette in palettes)
                {
                    ViewModel.Palettes.Add(palette);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the palettes - ERROR ", e);
            }
        }

        private void SelectPalette(Palette palette, bool isNewWindow)
        {
            if (palette == null)
            {
                return;
            }
            if (!isNewWindow)
            {
                ApplicationContext.Palette = palette;
            }
            EventAggregator.GetEvent<SelectionChange>().Publish(new SelectionChangeEventArgs { Palette = palette, IsNewWindow = isNewWindow });
        }
    }
}
