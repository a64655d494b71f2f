using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A content item of a palette.
    /// </summary>
    public class PaletteContentViewModel : ViewModelBase
    {
        private string _name;

        public PaletteContentViewModel(PaletteContent content)
        {
            Content = content;
            Name = content.Title;
        }

        public PaletteContent Content { get; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }
    }
}
