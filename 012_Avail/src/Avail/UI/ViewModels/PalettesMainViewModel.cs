using System.Collections.ObjectModel;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The palettes page: the user's palettes shown as cards in a number of columns, and the
    /// content of the palette opened.
    /// </summary>
    public class PalettesMainViewModel : ViewModelBase
    {
        private int _columns = 3;
        private int _iconItemHeight;
        private int _iconItemWidth;
        private ViewMode _viewMode = ViewMode.LargeIcon;

        public ObservableCollection<Palette> Palettes { get; } = new ObservableCollection<Palette>();

        public ObservableCollection<PaletteContentViewModel> Content { get; } = new ObservableCollection<PaletteContentViewModel>();

        public int Columns
        {
            get => _columns;
            set => Set(ref _columns, value);
        }

        public int IconItemHeight
        {
            get => _iconItemHeight;
            set => Set(ref _iconItemHeight, value);
        }

        public int IconItemWidth
        {
            get => _iconItemWidth;
            set => Set(ref _iconItemWidth, value);
        }

        public ViewMode ViewMode
        {
            get => _viewMode;
            set => Set(ref _viewMode, value);
        }
    }
}
