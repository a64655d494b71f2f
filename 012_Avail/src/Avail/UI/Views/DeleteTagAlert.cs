/*
 * Confirmation dialog for deleting tags: it copies the Value of each selected item into a list of
 * strings that the XAML binds to. OK and Cancel close with true or false.
 */
using Avail.UI.Controls;
using Avail.UI.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for DeleteTagAlert.xaml
    /// </summary>
    public partial class DeleteTagAlert : DialogBase
    {
        /// <summary>
        /// Remains null when the parameterless constructor is used.
        /// </summary>
        private List<string> _tags;

        public DeleteTagAlert()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every item must be a ParameterViewModel, or the cast yields null and reading Value
        /// throws; duplicates and order are kept as given.
        /// </summary>
        public DeleteTagAlert(IList items)
        {
            InitializeComponent();
            this.DataContext = this;

            Tags = new List<string>();

            foreach (var item in items)
            {
                string tag = (item as ParameterViewModel).Value;
                Tags.Add(tag);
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

        public List<string> Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

    }
}
