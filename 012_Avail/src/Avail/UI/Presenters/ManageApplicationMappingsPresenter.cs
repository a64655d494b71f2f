using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// Maps add-in applications to the channel groups they search: add, remove and order groups.
    /// </summary>
    public class ManageApplicationMappingsPresenter : PresenterBase<ManageApplicationsView, ManageApplicationsViewModel>
    {
        private readonly IAddinApplicationService _addinApplicationService;
        private readonly IChannelGroupService _channelGroupService;

        private ICommand _addGroupToApplicationCommand;
        private ICommand _removeGroupFromApplicationCommand;
        private ICommand _moveGroupUpCommand;
        private ICommand _moveGroupDownCommand;

        public ManageApplicationMappingsPresenter(IErrorCodeMapService errorCodeMapService, IAddinApplicationService addinApplicationService, IChannelGroupService channelGroupService) : base(errorCodeMapService)
        {
            _addinApplicationService = addinApplicationService;
            _channelGroupService = channelGroupService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            ManageApplicationMappingsCommand.AddGroupToApplicationCommand.Register(_addGroupToApplicationCommand = new RelayCommand<ChannelGroupViewModel>(OnAddGroup));
            ManageApplicationMappingsCommand.RemoveGroupFromApplicationCommand.Register(_removeGroupFromApplicationCommand = new RelayCommand<ChannelGroupViewModel>(OnRemoveGroup));
            ManageApplicationMappingsCommand.MoveGroupUpCommand.Register(_moveGroupUpCommand = new RelayCommand<ChannelGroupViewModel>(group => OnMoveGroup(group, -1)));
            ManageApplicationMappingsCommand.MoveGroupDownCommand.Register(_moveGroupDownCommand = new RelayCommand<ChannelGroupViewModel>(group => OnMoveGroup(group, 1)));
        }

        public override void UnregisterCommands()
        {
            ManageApplicationMappingsCommand.AddGroupToApplicationCommand.Unregister(_addGroupToApplicationCommand);
            ManageApplicationMappingsCommand.RemoveGroupFromApplicationCommand.Unregister(_removeGroupFromApplicationCommand);
            ManageApplicationMappingsCommand.MoveGroupUpCommand.Unregister(_moveGroupUpCommand);
            ManageApplicationMappingsCommand.MoveGroupDownCommand.Unregister(_moveGroupDownCommand);
        }

        public override async void OnLoad()
        {
            base.OnLoad();
            await LoadApplications();
        }

        private async Task LoadApplications()
        {
            try
            {
                ViewModel.Status = Status.Busy;
                ViewModel.SetApplications(await _addinApplicationService.GetAsync(), await _channelGroupService.GetChannelGroupsAsync());
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the applications - ERROR ", e);
            }
            finally
            {
                ViewModel.Status = Status.NotBusy;
            }
        }

        private async void OnAddGroup(ChannelGroupViewModel group)
        {
            var application = ViewModel.SelectedApplication;
            if (application == null || group == null)
            {
                return;
            }
            try
            {
                ViewModel.IsUpdating = true;
                if (await _addinApplicationService.AddChannelGroupAsync(application.Id, group.Id))
                {
                    application.AddChannelGroup(group);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the channel group - ERROR ", e);
            }
            finally
            {
                ViewModel.IsUpdating = false;
            }
        }

        private async void OnRemoveGroup(ChannelGroupViewModel group)
        {
            var application = ViewModel.SelectedApplication;
            if (application == null || group == null)
            {
                return;
            }
            try
            {
                ViewModel.IsUpdating = true;
                if (await _addinApplicationService.RemoveChannelGroupAsync(application.Id, group.Id))
                {
                    application.RemoveChannelGroup(group);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to remove the channel group - ERROR ", e);
            }
            finally
            {
                ViewModel.IsUpdating = false;
            }
        }

        /// <summary>
        /// Moves the group one place up (-1) or down (1) and saves the application's order.
        /// </summary>
        private async void OnMoveGroup(ChannelGroupViewModel group, int offset)
        {
            var application = ViewModel.SelectedApplication;
            if (application == null || group == null)
            {
                return;
            }
            var index = application.ChannelGroups.IndexOf(group);
            var target = index + offset;
            if (index < 0 || target < 0 || target >= application.ChannelGroups.Count)
            {
                return;
            }
            try
            {
                ViewModel.IsUpdating = true;
                application.ChannelGroups.Move(index, target);
                var model = application.Application;
                var moved = model.ChannelGroups.Find(x => x.Id == group.Id);
                if (moved != null)
                {
                    model.ChannelGroups.Remove(moved);
                    model.ChannelGroups.Insert(Math.Min(target, model.ChannelGroups.Count), moved);
                }
                await _addinApplicationService.UpdateChannelGroupsAsync(application.Id, model);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to order the channel groups - ERROR ", e);
            }
            finally
            {
                ViewModel.IsUpdating = false;
            }
        }
    }
}
