/*
 * Dialog for editing parameter names in a data grid. Typing in the add box filters the grid's
 * default collection view to names containing the text. The add button appends a new
 * ParameterDefinition to the TagViewModel's ParameterDefinitions when no existing name matches,
 * ignoring case. OK and Cancel only set DialogResult. The dialog also raises PropertyChanged and
 * can scroll the grid to its selected item.
 */
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Avail.UI.Views
{
    public partial class MassTagNameEditView : DialogBase, INotifyPropertyChanged, IView
    {
       
        public MassTagNameEditView()
        {
            InitializeComponent();
            Initialize();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void ScrollToSelectedItem()
        {
            // Scrolling is queued on the grid's dispatcher so it runs after the work the UI thread
            // is doing now.
            this.KeyDataGrid.Dispatcher.BeginInvoke(new Action(DoScrollToSelectedItem));
        }

        #region Helpers
        private void Initialize()
        {
           
           
        }

        /// <summary>
        /// Empty or whitespace search text keeps every row. Otherwise Name needs a case-insensitive
        /// substring match, e.g. "vol" matches "Volume". Items must be IParameterDefinition.
        /// </summary>
        private bool AddListFilter(object item)
        {
            if (string.IsNullOrWhiteSpace(addTxtBox.Text))
                return true;
            else
                return ((item as IParameterDefinition).Name.IndexOf(addTxtBox.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        
        private void DoScrollToSelectedItem()
        {
            // UpdateLayout brings the grid's layout up to date before ScrollIntoView runs. The
            // code then uses Columns[0], so the grid needs at least one column.
            this.KeyDataGrid.UpdateLayout();

            //Mark the first column as Current
            this.KeyDataGrid.CurrentColumn = this.KeyDataGrid.Columns[0];

            //Bring the selected item into view
            this.KeyDataGrid.ScrollIntoView(this.KeyDataGrid.SelectedItem, this.KeyDataGrid.Columns[0]);
        }
        #endregion Helpers

        #region Event Handlers
        private void OnAddTextBoxChange(object sender, TextChangedEventArgs e)
        {
            // If the grid has no view, or the view is not a CollectionView, nothing is filtered.
            var cKeyDefaultView = CollectionViewSource.GetDefaultView(this.KeyDataGrid.ItemsSource) as CollectionView;
            if (cKeyDefaultView == null)
                return;
            // DeferRefresh holds back refreshes until the block is disposed. After that, the view
            // reapplies AddListFilter with the current text, once per keystroke.
            using(cKeyDefaultView.DeferRefresh())
            {
                cKeyDefaultView.Filter = AddListFilter;
            }
           

            
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // Each clear button names its TextBox through Tag; a Tag of any other kind is
                // ignored.
                TextBox textBox = btn.Tag as TextBox;
                if(textBox!=null)
                    textBox.Text = string.Empty;
            }
               
        }

        /// <summary>
        /// Adds the typed key unless a key of that name (in any case) is already listed.
        /// </summary>
        private void AddKey_Click(object sender, RoutedEventArgs e)
        {
            var keys = (DataContext as TagViewModel)?.ParameterDefinitions;
            // Trimming means " Gain " is stored as "Gain" and input that is all whitespace adds
            // nothing.
            var name = addTxtBox.Text.Trim();
            // For example, "volume" is not added while "Volume" is listed. Nothing happens if the
            // DataContext is not a TagViewModel.
            if (keys != null && name.Length > 0 && !keys.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                keys.Add(new ParameterDefinition { Name = name });
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, so no Close call
            // follows.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion Event Handlers
        
    }
}
