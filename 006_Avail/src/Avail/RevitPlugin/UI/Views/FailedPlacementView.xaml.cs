/*
 * Shows a screen-centred, topmost dialog that names a family that could not be placed. The view is
 * its own data context, and the OK button closes it with a true dialog result.
 */
using AVAIL.UI.Core.Controls;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views;

public partial class FailedPlacementView : DialogBase
{
    public FailedPlacementView()
    {
        this.InitializeComponent();
        // Bindings in the markup resolve against this instance, so a change to FamilyName through
        // Set reaches the displayed text.
        this.DataContext = this;
        this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        this.Topmost = true;
    }

    public FailedPlacementView(string familyName)
        : this()
    {
        this.FamilyName = familyName;
    }

    private string _familyName;

    public string FamilyName
    {
        get => _familyName;
        set => this.Set(ref _familyName, value, nameof(FamilyName));
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
    }
}
