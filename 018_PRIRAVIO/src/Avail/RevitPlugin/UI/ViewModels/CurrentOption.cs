namespace Avail.RevitPlugin.UI.ViewModels
{
    public enum CurrentOption
    {
        SelectedFile
    }
}
