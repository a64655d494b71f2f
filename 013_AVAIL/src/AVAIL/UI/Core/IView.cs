/*
 * Describes a view by the data context it binds to.
 */
using System.Windows;

namespace AVAIL.UI.Core
{
    public interface IView
    {
        object DataContext { get; set; }
    }
}
