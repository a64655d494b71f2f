/*
 * Names the analytics dimensions in four groups: shared, AVAIL, stream and plugin. Each group ends
 * in a numbered custom slot, and values count up from zero in declaration order.
 */
namespace AVAIL.Infrastructure.Analytics.Enums;

public enum Dimension
{
    // Shared
    UserID,
    AccountID,
    SourceApplication,
    SourceMode,
    Custom1,

    // A.V.A.I.L.
    ChannelName,
    ChannelID,
    Filename,
    AVAID,
    Custom2,

    // Stream
    StreamServerID,
    StreamDefinitionID,
    StreamServerName,
    StreamDefinitionName,
    Custom3,

    // Plugin
    PluginUniqueID,
    PluginProjectNumber,
    PluginProjectName,
    PluginElementName,
    Custom4
}
