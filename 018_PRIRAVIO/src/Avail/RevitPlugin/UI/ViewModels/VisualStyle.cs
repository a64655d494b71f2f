namespace Avail.RevitPlugin.UI.ViewModels
{
    public enum VisualStyle
    {
        ShadedWithEdges
    }
}
