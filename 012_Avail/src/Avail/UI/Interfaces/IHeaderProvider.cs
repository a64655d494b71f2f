using System;

namespace Avail.UI.Interfaces
{
    /// <summary>
    /// A view model shown with an icon and a text in a header (a tab or a menu item).
    /// </summary>
    public interface IHeaderProvider
    {
        Uri Icon { get; set; }

        string Text { get; set; }

        HeaderState State { get; set; }
    }
}
