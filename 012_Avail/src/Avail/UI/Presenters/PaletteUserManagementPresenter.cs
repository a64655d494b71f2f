using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The dialog that manages who may use a palette: search the plan's users, add and remove.
    /// </summary>
    public class PaletteUserManagementPresenter : DialogPresenterBase<PaletteUserManagementView, PaletteUserManagementViewModel>
    {
        private readonly IPaletteService _paletteService;
        private readonly IAccountService _accountService;

        private ICommand _searchAccountUsersCommand;
        private ICommand _addUserCommand;
        private ICommand _removeUserCommand;

        public PaletteUserManagementPresenter(IErrorCodeMapService errorCodeMapService, IPaletteService paletteService, IAccountService accountService) : base(errorCodeMapService)
        {
            _paletteService = paletteService;
            _accountService = accountService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            PaletteCommands.SearchAccountUsersCommand.Register(_searchAccountUsersCommand = new RelayCommand(OnSearchAccountUsers));
            PaletteCommands.AddUserCommand.Register(_addUserCommand = new RelayCommand<PaletteUser>(OnAddUser));
            PaletteCommands.RemoveUserCommand.Register(_removeUserCommand = new RelayCommand<PaletteUser>(OnRemoveUser));
        }

        public override void UnregisterCommands()
        {
            PaletteCommands.SearchAccountUsersCommand.Unregister(_searchAccountUsersCommand);
            PaletteCommands.AddUserCommand.Unregister(_addUserCommand);
            PaletteCommands.RemoveUserCommand.Unregister(_removeUserCommand);
        }

        /// <summary>
        /// Shows the palette's users in the dialog until it is closed.
        /// </summary>
        public bool? Show(Palette palette, Window owner)
        {
            ViewModel.Palette = palette;
            ViewModel.Users.Clear();
            foreach (var user in palette.Users)
            {
                ViewModel.Users.Add(user);
            }
            return ShowDialog(owner);
        }

        private async void OnSearchAccountUsers()
        {
            try
            {
                var users = await _accountService.SearchPlanUsersAsync(ViewModel.SearchText);
                ViewModel.SearchResults.Clear();
                foreach (var user in users.Select(u => new PaletteUser(u)).Where(u => ViewModel.Users.All(x => x.Id != u.Id)))
                {
                    ViewModel.SearchResults.Add(user);
                }
            }
            catch (Exception e)
            {
                LOG.Error("User search failed - ERROR ", e);
            }
        }

        private async void OnAddUser(PaletteUser user)
        {
            try
            {
                await _paletteService.AddUserAsync(ViewModel.Palette, user);
                ViewModel.Palette.Users.Add(user);
                ViewModel.Users.Add(user);
                ViewModel.SearchResults.Remove(user);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the user - ERROR ", e);
            }
        }

        private async void OnRemoveUser(PaletteUser user)
        {
            try
            {
                await _paletteService.RemoveUserAsync(ViewModel.Palette, user);
                ViewModel.Palette.Users.Remove(user);
                ViewModel.Users.Remove(user);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to remove the user - ERROR ", e);
            }
        }
    }
}
