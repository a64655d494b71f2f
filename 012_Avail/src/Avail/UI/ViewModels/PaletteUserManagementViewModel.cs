using System.Collections.ObjectModel;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The users of one palette and the plan's users found by a search, who can be added to it.
    /// </summary>
    public class PaletteUserManagementViewModel : ViewModelBase
    {
        private Palette _palette;
        private string _searchText = string.Empty;

        public Palette Palette
        {
            get => _palette;
            set => Set(ref _palette, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => Set(ref _searchText, value);
        }

        public ObservableCollection<PaletteUser> Users { get; } = new ObservableCollection<PaletteUser>();

        public ObservableCollection<PaletteUser> SearchResults { get; } = new ObservableCollection<PaletteUser>();
    }
}
