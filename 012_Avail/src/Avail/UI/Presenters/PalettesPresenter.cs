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
using Microsoft.Extensions.DependencyInjection;
using static Hydrogen.Net.Core.Events.PaletteEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The palettes home: every palette of the user; opens one in the main window (showing its
    /// content) or a new one, and shows a palette's users to manage.
    /// </summary>
    public class PalettesPresenter : PresenterBase<PalettesMainView, PalettesMainViewModel>
    {
        private readonly IPaletteService _paletteService;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        private ICommand _navigateToSinglePaletteCommand;
        private ICommand _navigateToMainPalettesCommand;
        private ICommand _openNewWindowPaletteCommand;
        private ICommand _manageUsersCommand;

        public PalettesPresenter(IErrorCodeMapService errorCodeMapService, IPaletteService paletteService, IServiceScopeFactory serviceScopeFactory) : base(errorCodeMapService)
        {
            _paletteService = paletteService;
            _serviceScopeFactory = serviceScopeFactory;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            PaletteCommands.NavigateToSinglePaletteCommand.Register(_navigateToSinglePaletteCommand = new RelayCommand<Palette>(palette => SelectPalette(palette, false)));
            PaletteCommands.OpenNewWindowPaletteCommand.Register(_openNewWindowPaletteCommand = new RelayCommand<Palette>(palette => SelectPalette(palette, true)));
            PaletteCommands.NavigateToMainPalettesCommand.Register(_navigateToMainPalettesCommand = new RelayCommand(async () => await LoadPalettes()));
            PaletteCommands.ManageUsersCommand.Register(_manageUsersCommand = new RelayCommand<Palette>(OnManageUsers));
        }

        public override void UnregisterCommands()
        {
            PaletteCommands.NavigateToSinglePaletteCommand.Unregister(_navigateToSinglePaletteCommand);
            PaletteCommands.OpenNewWindowPaletteCommand.Unregister(_openNewWindowPaletteCommand);
            PaletteCommands.NavigateToMainPalettesCommand.Unregister(_navigateToMainPalettesCommand);
            PaletteCommands.ManageUsersCommand.Unregister(_manageUsersCommand);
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

        private async void SelectPalette(Palette palette, bool isNewWindow)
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
            if (!isNewWindow)
            {
                try
                {
                    ViewModel.Content.Clear();
                    foreach (var item in await _paletteService.GetPaletteContentAsync(palette))
                    {
                        ViewModel.Content.Add(new PaletteContentViewModel(item));
                    }
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to load the palette's content - ERROR ", e);
                }
            }
        }

        private void OnManageUsers(Palette palette)
        {
            if (palette == null)
            {
                return;
            }
            using var scope = _serviceScopeFactory.CreateScope();
            scope.ServiceProvider.GetRequiredService<PaletteUserManagementPresenter>().Show(palette, System.Windows.Application.Current.MainWindow);
        }
    }
}
