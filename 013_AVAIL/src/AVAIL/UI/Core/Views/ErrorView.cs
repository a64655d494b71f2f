using System.Windows.Controls;

namespace AVAIL.UI.Core.Views
{
    /// <summary>
    /// Region a host view shows for an error; its content comes from the host.
    /// </summary>
    public class ErrorView : UserControl
    {
    }
}
