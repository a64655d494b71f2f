using AVAIL.Infrastructure;
using Avail.UI.ViewModels;

namespace Avail.UI.Interfaces
{
    /// <summary>
    /// A wizard whose filter step edits inclusion and exclusion filter groups.
    /// </summary>
    public interface IFiltersStepViewModel
    {
        AsyncObservableCollection<ContentFilterGroupViewModel> InclusionFilterGroups { get; }

        AsyncObservableCollection<ContentFilterGroupViewModel> ExclusionFilterGroups { get; }

        ContentFilterGroupViewModel SelectedFilterGroup { get; set; }

        FilterType ActiveFilterGroupsPanel { get; set; }

        void AddFilterGroup(FilterAssociation association);

        bool ValidateFilterGroups();
    }
}
