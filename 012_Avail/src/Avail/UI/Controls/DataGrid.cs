namespace Avail.UI.Controls
{
    /// <summary>
    /// The data grid the views use; it behaves as the WPF one.
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
