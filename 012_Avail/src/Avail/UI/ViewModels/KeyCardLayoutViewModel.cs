/*
 * Copies a KeyCardLayout into bindable properties and wraps each of its key cards in a
 * KeyCardViewModel that receives this layout as its parent. Corner radius, height and width are
 * derived on each read from the height and width strings and the corner style.
 */
using System;
using System.Collections.Generic;
using Avail.UI.ViewModels;
using AVAIL.Infrastructure;
using System.Globalization;
using AVAIL.Infrastructure.Collections;

namespace Avail.UI.ViewModels
{
    public class KeyCardLayoutViewModel : ViewModelBase
    {
        public KeyCardLayout KeyCardLayout { get; set; }

        public Guid Id { get; set; }

        public Guid ChannelId { get; set; }

        public int SortOrder { get; set; }

        public string Tagkey { get; set; }

        public Layout Layout { get; set; } = Layout.Vertical;

        public string ItemHeight { get; set; } = "45";

        public string ItemWidth { get; set; } = "80";

        public double CornerRadius
        {
            get
            {
                // Rounded corners use half the height, so "45" gives 22.5; any other style uses 2.
                return CornerStyle != CornerStyle.Rounded ? 2 : Height / 2;
            }
        }

        /// <summary>
        /// Parsed with the invariant culture on every read, so ItemHeight must be numeric text such
        /// as "45"; "Auto" is only accepted for width.
        /// </summary>
        public double Height => double.Parse(ItemHeight, CultureInfo.InvariantCulture);

        /// <summary>
        /// "Auto" becomes NaN, which WPF treats as automatic sizing.
        /// </summary>
        public double Width => ItemWidth == "Auto" ? double.NaN : double.Parse(ItemWidth, CultureInfo.InvariantCulture);

        public CornerStyle CornerStyle { get; set; } = CornerStyle.Square;

        public Guid AccountId { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public RangeObservableCollection<KeyCardViewModel> KeyCards { get; set; } = new RangeObservableCollection<KeyCardViewModel>();

        public KeyCardLayoutViewModel()
        {
            KeyCards = new RangeObservableCollection<KeyCardViewModel>();
        }

        public KeyCardLayoutViewModel(KeyCardLayout keyCardLayout) : this()
        {
            KeyCardLayout = keyCardLayout;

            Id = keyCardLayout.Id;
            ChannelId = keyCardLayout.ChannelId;
            SortOrder = keyCardLayout.SortOrder;
            Tagkey = keyCardLayout.Tagkey;
            Layout = keyCardLayout.Layout;
            ItemHeight = keyCardLayout.ItemHeight;
            ItemWidth = keyCardLayout.ItemWidth;
            CornerStyle = keyCardLayout.CornerStyle;
            AccountId = keyCardLayout.AccountId;
            DateCreated = keyCardLayout.DateCreated;
            DateModified = keyCardLayout.DateModified;

            var keyCards = new List<KeyCardViewModel>();

            foreach (var keyCard in keyCardLayout.KeyCards)
            {
                // Each card view model is given this layout as its parent.
                keyCards.Add(new KeyCardViewModel(keyCard, this));
            }

            // The cards are added in a single AddRange call after all of them are built.
            KeyCards.AddRange(keyCards);
        }
    }
}
