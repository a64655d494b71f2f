namespace AVAIL.Infrastructure;

/// <summary>
/// Underlying values are 0 to 4 by position. Inserting or reordering members renumbers them.
/// </summary>
public enum ChannelTypeEnum
{
    /// <summary>
    /// Local
    /// </summary>
    Internal,

    /// <summary>
    /// AVAIL Cloud
    /// </summary>
    Cloud,

    /// <summary>
    /// Marketplace
    /// </summary>
    Marketplace,

    /// <summary>
    /// Instance Channels
    /// </summary>
    Instantiated,

    /// <summary>
    /// AVAIL Connectors
    /// </summary>
    Connector
}
