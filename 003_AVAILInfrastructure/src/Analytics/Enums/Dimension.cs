namespace AVAIL.Infrastructure.Analytics.Enums
{
    /// <summary>
    /// Custom1 to Custom4 act as separators between the dimension groups, so inserting a member
    /// shifts every value after it.
    /// </summary>
    public enum Dimension {
        UserID,
        AccountID,
        SourceApplication,
        SourceMode,
        Custom1,
        ChannelName,
        ChannelID,
        Filename,
        AVAID,
        Custom2,
        StreamServerID,
        StreamDefinitionID,
        StreamServerName,
        StreamDefinitionName,
        Custom3,
        PluginUniqueID,
        PluginProjectNumber,
        PluginProjectName,
        PluginElementName,
        Custom4
    }
}
