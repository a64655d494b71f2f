using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Sharing a channel (full view): the users it is shared with, searching the plan's users and
    /// groups, adding and removing users and saving the list.
    /// </summary>
    public class SharePresenter : PresenterBase<SharedUsersFullView, ShareViewModel>
    {
        private readonly IChannelService _channelService;
        private readonly IAccountService _accountService;

        private ICommandCancellable _saveCommand;
        private ICommandCancellable _searchCommand;
        private ICommand _cancelCommand;
        private ICommand _removeUserCommand;
        private ICommand _addSearchResultUserCommand;
        private ICommand _addInvitationCommand;
        private ICommand _removeInvitationCommand;
        private ICommand _addInvitationsToUserListCommand;

        public SharePresenter(IErrorCodeMapService errorCodeMapService, IChannelService channelService, IAccountService accountService) : base(errorCodeMapService)
        {
            _channelService = channelService;
            _accountService = accountService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            ShareCommands.SaveCommand.Register(_saveCommand = new CancellableCommandEx<CancellationToken>(OnSave));
            ShareCommands.SearchCommand.Register(_searchCommand = new CancellableCommandEx<CancellationToken>(OnSearch));
            ShareCommands.CancelCommand.Register(_cancelCommand = new RelayCommand(OnCancel));
            ShareCommands.RemoveUserCommand.Register(_removeUserCommand = new RelayCommand<EditSharedUsersViewModel>(user => ViewModel.UsersList.Remove(user)));
            ShareCommands.AddSearchResultUserCommand.Register(_addSearchResultUserCommand = new RelayCommand<ISharedUser>(OnAddSearchResultUser));
            ShareCommands.AddInvitationCommand.Register(_addInvitationCommand = new RelayCommand<string>(OnAddInvitation));
            ShareCommands.RemoveInvitationCommand.Register(_removeInvitationCommand = new RelayCommand<EditSharedUsersViewModel>(user => ViewModel.Invitations.Remove(user)));
            ShareCommands.AddInvitationsToUserListCommand.Register(_addInvitationsToUserListCommand = new RelayCommand(OnAddInvitationsToUserList));
        }

        public override void UnregisterCommands()
        {
            ShareCommands.SaveCommand.Unregister(_saveCommand);
            ShareCommands.SearchCommand.Unregister(_searchCommand);
            ShareCommands.CancelCommand.Unregister(_cancelCommand);
            ShareCommands.RemoveUserCommand.Unregister(_removeUserCommand);
            ShareCommands.AddSearchResultUserCommand.Unregister(_addSearchResultUserCommand);
            ShareCommands.AddInvitationCommand.Unregister(_addInvitationCommand);
            ShareCommands.RemoveInvitationCommand.Unregister(_removeInvitationCommand);
            ShareCommands.AddInvitationsToUserListCommand.Unregister(_addInvitationsToUserListCommand);
        }

        /// <summary>
        /// Shows the channel and loads the users it is shared with.
        /// </summary>
        public async void SetChannel(IChannel channel)
        {
            try
            {
                ViewModel.Reset();
                ViewModel.SetChannel(channel);
                ViewModel.IsBusyLoading = true;
                var users = await _channelService.GetSharedUsersAsync(channel);
                ViewModel.PopulateSharedUsersList(new ObservableCollection<ISharedUser>(users));
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the shared users - ERROR ", e);
            }
            finally
            {
                ViewModel.SetNotBusy();
            }
        }

        private async Task OnSearch(CancellationToken ct)
        {
            try
            {
                ViewModel.IsBusyLoading = true;
                var users = await _accountService.SearchPlanUsersAsync(ViewModel.SearchValue, ViewModel.IsSearchGroupsOnly, false, ct);
                ViewModel.PopulateSearchResultsList(users);
            }
            catch (OperationCanceledException)
            {
                LOG.Debug("User search cancelled");
            }
            catch (Exception e)
            {
                LOG.Error("User search failed - ERROR ", e);
            }
            finally
            {
                ViewModel.SetNotBusy();
            }
        }

        private void OnAddSearchResultUser(ISharedUser user)
        {
            if (user != null && !ViewModel.UsersList.Any(x => x.User.Email == user.Email))
            {
                ViewModel.UsersList.Add(new EditSharedUsersViewModel(user, true));
            }
        }

        /// <summary>
        /// An email typed in the form becomes a pending invitation, once.
        /// </summary>
        private void OnAddInvitation(string email)
        {
            if (!string.IsNullOrWhiteSpace(email) && !ViewModel.Invitations.Concat(ViewModel.UsersList).Any(x => x.User.Email == email))
            {
                ViewModel.Invitations.Add(new EditSharedUsersViewModel(new SharedUser(email, ShareStatus.Invited) { DisplayName = ViewModel.PendingInvitation }, true));
            }
        }

        /// <summary>
        /// The pending invitations join the list that Save sends.
        /// </summary>
        private void OnAddInvitationsToUserList()
        {
            foreach (var invitation in ViewModel.Invitations)
            {
                ViewModel.UsersList.Add(invitation);
            }
            ViewModel.Invitations.Clear();
        }

        /// <summary>
        /// Saves the list as shown (users and their permissions) and closes the view.
        /// </summary>
        private async Task OnSave(CancellationToken ct)
        {
            try
            {
                ViewModel.IsBusy = true;
                // The rows hold the permission and membership chosen for each user.
                foreach (var row in ViewModel.UsersList)
                {
                    row.User.Permission = row.Permission.PermissionEnum;
                    row.User.Membership = row.Membership.MemberType;
                }
                var users = ViewModel.UsersList.Select(x => x.User).ToList();
                await _channelService.ShareChannelAsync(ViewModel.Channel, users, ct);
                OnCancel();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to share the channel - ERROR ", e);
                ViewModel.IsError = true;
                ViewModel.AlertMsg = e.Message;
            }
            finally
            {
                ViewModel.SetNotBusy();
            }
        }

        private void OnCancel()
        {
            ViewModel.Reset();
            EventAggregator.GetEvent<FullViewCloseEvent>().Publish();
        }
    }
}
