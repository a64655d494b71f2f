/*
 * Confirmation dialog that lists item titles. The IList constructor binds the dialog to itself and
 * copies each ContentViewModel's DisplayTitle into Contents, in order. OK sets DialogResult to
 * true and Cancel sets it to false, and both close the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class MoveContentAlert : DialogBase
    {
        List<string> _content;
        /// <summary>
        /// This constructor leaves Contents null and the DataContext unset.
        /// </summary>
        public MoveContentAlert()
        {
            InitializeComponent();
        }

        public MoveContentAlert(IList items)
        {
            InitializeComponent();
            this.DataContext = this;
            this.Contents = new List<string>();
            // Each item is expected to be a ContentViewModel; its title is added in list order.
            foreach (object item in items)
            {
                string str = (item as ContentViewModel).DisplayTitle;
                this.Contents.Add(str);
            }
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

        public List<string> Contents
        {
            get { return _content; }
            set { _content = value; }
        }
    }
}
