/*
 * Alert dialog with one check box. The box's state is copied into BulkLoadingTypesAlert so the
 * caller can read the choice after ShowDialog returns; OK sets DialogResult to true.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class BulkLoadAlertView: DialogBase
  {
    private bool _bulkLoadingTypesAlert;
    public BulkLoadAlertView()
    {
      InitializeComponent();

      Topmost = true;
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      Handler(sender as CheckBox);
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      Handler(sender as CheckBox);
    }

    /// <summary>
    /// Both the Checked and Unchecked handlers route here, so the property follows the box in
    /// either direction.
    /// </summary>
    private void Handler(CheckBox cb)
    {
      var value = cb.IsChecked.Value;
      BulkLoadingTypesAlert = value;
    }

    public bool BulkLoadingTypesAlert
    {
      get => _bulkLoadingTypesAlert;
      set => _bulkLoadingTypesAlert = value;
    }
  }
}
