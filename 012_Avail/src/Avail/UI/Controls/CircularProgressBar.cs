using System.Windows.Controls;

namespace Avail.UI.Controls
{
    /// <summary>
    /// The busy indicator the views show while they load: a progress bar that runs without a
    /// value.
    /// </summary>
    public class CircularProgressBar : ProgressBar
    {
        public CircularProgressBar()
        {
            IsIndeterminate = true;
        }
    }
}
