using AVAIL.Infrastructure;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// One tag card of a key card layout: selecting it filters the channel by its tag.
    /// </summary>
    public class KeyCardViewModel : ListableViewModelBase
    {
        private bool _isVisible = true;

        public KeyCardViewModel(KeyCard keyCard, KeyCardLayoutViewModel parent)
        {
            KeyCard = keyCard;
            Parent = parent;
        }

        public KeyCard KeyCard { get; }

        /// <summary>
        /// The layout (tier) the card belongs to.
        /// </summary>
        public KeyCardLayoutViewModel Parent { get; }

        public string TagKey => KeyCard.TagKey;

        public string TagValue => KeyCard.TagValue;

        /// <summary>
        /// False when no content of the current results carries the card's tag.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }
    }
}
