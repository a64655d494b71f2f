/*
 * User control view that loads its XAML layout and holds a ManagePortalBrowser reference in an
 * auto-property with a public setter.
 */
using System.Windows.Controls;
using Avail.UI.Interfaces;

namespace Avail.UI.Views
{
    public partial class ManagePortalView : UserControl, IView
    {
        #region Constructors
        public ManagePortalView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public Controls.ManagePortalBrowser Browser { get; set; }

        #endregion
    }
}
