using System.Windows.Controls;

namespace AVAIL.UI.Core.Views
{
    /// <summary>
    /// Region a host view shows while there is no connection; its content comes from the host.
    /// </summary>
    public class NoConnectionView : UserControl
    {
    }
}
