using System.ComponentModel;

namespace Avail.RevitPlugin.UI.Enums
{
    /// <summary>
    /// Kind of host file; the description is the text shown for the file type.
    /// </summary>
    public enum RevitFileType
    {
        [Description("Other")]
        Other,
        [Description("Project")]
        Project,
        [Description("Project Template")]
        ProjectTemplate,
        [Description("Family")]
        Family,
        [Description("Family Template")]
        FamilyTemplate,
        [Description("Shared Family")]
        SharedFamily,
        [Description("Non-Shared Family")]
        NonSharedFamily,
        [Description("Link")]
        Link,
        [Description("Fabrication Service")]
        FabricationService,
        [Description("RPC")]
        RPC,
        [Description("Shortcut")]
        Shortcut
    }
}
