/*
 * Confirmation dialog for deleting content from a palette or a channel. The chosen constructor
 * fills the source name and a type label that the XAML binds to, since the dialog is its own data
 * context. OK and Cancel close with true or false.
 */
using Avail.UI.Controls;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for DeleteContentAlert.xaml
    /// </summary>
    public partial class DeleteContentAlert : DialogBase
    {
        private string _sourceName = string.Empty;
        /// <summary>
        /// "Channel" stays as the label when the parameterless constructor is used.
        /// </summary>
        private string _sourceType = "Channel";

        public DeleteContentAlert()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and sets the data context before the name
        /// and type are filled in.
        /// </summary>
        public DeleteContentAlert(Palette palette) : this()
        {
            this.SourceName = palette.Name;
            this.SourceType = "Palette";
        }

        public DeleteContentAlert(IChannel channel) : this()
        {
            this.SourceName = channel.Name;
            this.SourceType = "Channel";
        }

        /// <summary>
        /// Both properties lack change notification, so they are set in the constructors before the
        /// dialog is displayed.
        /// </summary>
        public string SourceName
        {
            get { return _sourceName; }
            set { _sourceName = value; }
        }

        public string SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
