namespace Avail.RevitPlugin.UI.Enums
{
    public enum InstanceGroup
    {
        None,
        Level,
        View,
        Host,
        Room
    }
}
