using System;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Interfaces
{
    /// <summary>
    /// A header with an icon, a text and a state.
    /// </summary>
    public interface IHeaderProvider
    {
        Uri Icon { get; set; }

        string Text { get; set; }

        HeaderState State { get; set; }
    }
}
