/*
 * Holds the applications shown in a management view, together with every channel group.
 * SetApplications wraps the raw groups first, then wraps each application and gives it its own
 * copies of those groups, and finally selects the first application. The three visibility
 * properties check permission flags in the local credentials each time the view reads them.
 */
using Avail.UI.Interfaces;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class ManageApplicationsViewModel : ViewModelBase, IStatusProvider
    {
        private Status _status;
        private bool _isUpdating;

        public Status Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
            set { Set(ref _isUpdating, value); }
        }

        public ObservableCollection<ApplicationViewModel> Applications { get; set; } = new ObservableCollection<ApplicationViewModel>();

        public ObservableCollection<ChannelGroupViewModel> AllChannelGroups { get; set; } = new ObservableCollection<ChannelGroupViewModel>();

        private ApplicationViewModel _selectedApplication;
        public ApplicationViewModel SelectedApplication { get { return _selectedApplication; } set { Set(ref _selectedApplication, value); } }

        /// <summary>
        /// Reads the boolean stored under "Applications.SeeAddChannelGroup" on every access. The
        /// two properties below follow the same pattern with their own keys.
        /// </summary>
        public Visibility AddChannelGroupVisibility
        {
            get
            {
                var seeAdd = Hydrogen.Net.Services.ApplicationContext.LocalCredentials.GetObject<bool>("Applications.SeeAddChannelGroup");

                return seeAdd ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        public Visibility RemoveChannelGroupVisibility
        {
            get
            {
                var seeRemove = Hydrogen.Net.Services.ApplicationContext.LocalCredentials.GetObject<bool>("Applications.SeeRemoveChannelGroup");

                return seeRemove ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility OrderChannelGroupsVisibility
        {
            get
            {
                var seeOrder = Hydrogen.Net.Services.ApplicationContext.LocalCredentials.GetObject<bool>("Applications.SeeOrderChannelGroups");

                return seeOrder ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ManageApplicationsViewModel() { }

        /// <summary>
        /// Appends to both collections without clearing them, so Clear must run first to avoid
        /// duplicates. AllChannelGroups is filled before any application is built because each
        /// application copies from it. First() throws InvalidOperationException when there are no
        /// applications.
        /// </summary>
        public void SetApplications(IEnumerable<AddinApplication> applications, IEnumerable<ChannelGroup> channelGroups)
        {
            foreach (var channelGroup in channelGroups)
            {
                AllChannelGroups.Add(new ChannelGroupViewModel(channelGroup, true));
            }

            // Sorted by title in descending order, so "Beta" comes before "Alpha", and that first
            // one becomes the selection.
            foreach (var application in applications
                .OrderByDescending(x => x.Title))
            {
                var app = new ApplicationViewModel(application);

                app.AddAvailableChannelGroups(AllChannelGroups);

                Applications.Add(app);
            }

            SelectedApplication = Applications.First();
        }

        /// <summary>
        /// SelectedApplication is left pointing at its previous value.
        /// </summary>
        public void Clear()
        {
            Applications.Clear();
            AllChannelGroups.Clear();
        }
    }
}
