/*
 * Wraps an AddinApplication so the channel groups it uses, and their order, can be edited. The
 * constructor copies the application's fields and builds ChannelGroups from its groups, sorted by
 * SortOrder and marked in use. AddAvailableChannelGroups builds a separate list of copies of every
 * group, each flagged by whether the application already uses it. AddChannelGroup and
 * RemoveChannelGroup keep SortOrder running from 1 upward and keep those InUse flags in step.
 */
using Avail.UI.Models;
using AVAIL.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.UI.ViewModels
{
    public class ApplicationViewModel : ViewModelBase
    {
        private string _title;
        private string _description;
        private string _icon;
        private DateTime _dateCreated;
        private ChannelGroupViewModel _selectedChannelGroup;

        /// <summary>
        /// Set only by the constructor that takes an application. Otherwise it keeps the Guid
        /// default.
        /// </summary>
        public Guid Id { get; private set; }
        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public string Description { get { return _description; } set { Set(ref _description, value); } }
        public string Icon { get { return _icon; } set { Set(ref _icon, value); } }
        public DateTime DateCreated { get { return _dateCreated; } set { Set(ref _dateCreated, value); } }
        public AddinApplication Application { get; set; }
        public ChannelGroupViewModel SelectedChannelGroup 
        { 
            get { return _selectedChannelGroup; }
            set { Set(ref _selectedChannelGroup, value); }
        }
        public ObservableCollection<ChannelGroupViewModel> ChannelGroups { get; set; } = new ObservableCollection<ChannelGroupViewModel>();
        public ObservableCollection<ChannelGroupViewModel> AvailableChannelGroups { get; set; } = new ObservableCollection<ChannelGroupViewModel>();

        public ApplicationViewModel() { }

        public ApplicationViewModel(AddinApplication application) : this()
        {
            Application = application;
            Id = application.Id;
            Title = application.Title;
            Description = application.Description;
            Icon = application.Icon;
            DateCreated = application.DateCreated;
            if (application.ChannelGroups.Any())
            {
                foreach (var channelGroup in application.ChannelGroups
                    .OrderBy(x => x.SortOrder))
                {
                    // Every group loaded from the application is already in use, so InUse starts
                    // as true.
                    var channelGroupViewModel = new ChannelGroupViewModel(channelGroup, true)
                    {
                        InUse = true
                    };
                    ChannelGroups.Add(channelGroupViewModel);
                }
            }
        }

        public void AddAvailableChannelGroups(System.Collections.Generic.IEnumerable<ChannelGroupViewModel> channelGroups)
        {
            // Entries are sorted by group name. An entry counts as in use when ChannelGroups holds
            // a group with the same Id, because the two lists hold different instances.
            foreach (var channelGroup in channelGroups.OrderBy(x => x.GroupName))
            {
                // This is a clone because I need to set things specific
                // for this application only
                var cgvm = new ChannelGroupViewModel(channelGroup)
                {
                    InUse = ChannelGroups.Any(x => x.Id == channelGroup.Id)
                };
                AvailableChannelGroups.Add(cgvm);
            }

            NotifyChanges();
        }

        public void AddChannelGroup(ChannelGroupViewModel channelGroupViewModel)
        {
            // This is a clone because I need to set things specific
            // for this application only
            var cgvm = new ChannelGroupViewModel(channelGroupViewModel);

            // Assumes SortOrder runs 1..Count. With orders 1, 2 and 3, the group with order 3 is
            // found and the new copy gets 4. With no groups, or when no order equals Count, the
            // copy gets 1.
            var lastChannelGroup = ChannelGroups
                .FirstOrDefault(x => x.SortOrder == ChannelGroups.Count);

            if (lastChannelGroup != null)
            {
                cgvm.SortOrder = lastChannelGroup.SortOrder + 1;
            }
            else
            {
                cgvm.SortOrder = 1;
            }

            // InUse is set on the instance that was passed in, not on the copy added to
            // ChannelGroups.
            channelGroupViewModel.InUse = true;
            ChannelGroups.Add(cgvm);
        }

        public void RemoveChannelGroup(ChannelGroupViewModel channelGroupViewModel)
        {
            // After the removal the remaining groups are renumbered in their old order. Orders 1,
            // 2, 3, 4 with 2 removed become 1, 2, 3.
            ChannelGroups.Remove(channelGroupViewModel);

            var count = 1;
            foreach (var channelGroup in ChannelGroups.OrderBy(x => x.SortOrder))
            {
                channelGroup.SortOrder = count;
                count++;
            }

            // The match is by Id because available entries are separate copies, not the same
            // instances as those in ChannelGroups.
            var availableChannelGroup = AvailableChannelGroups.FirstOrDefault(x => x.Id == channelGroupViewModel.Id);
            if (availableChannelGroup != null)
            {
                availableChannelGroup.InUse = false;
            }
        }

        /// <summary>
        /// Only the available list is emptied. ChannelGroups and the selection are kept.
        /// </summary>
        public void Clear()
        {
            AvailableChannelGroups.Clear();
        }
    }
}
