using System.ComponentModel;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// The Description text is the name shown in the UI and is parsed back from it.
    /// </summary>
    public enum SharePermissions
    {
        [Description("None")]
        None,

        [Description("View")]
        View,

        [Description("Viewer")]
        Viewer,

        [Description("Editor")]
        Editor
    }
}
