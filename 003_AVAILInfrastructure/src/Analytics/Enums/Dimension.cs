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
        Custom4,

        // Names the Avail event activity writes: the same slots as the A.V.A.I.L. group and the
        // CustomN slots its earlier form wrote (channel, content, parameter, new parameter).
        EntityTitle = ChannelName,
        EntityId = ChannelID,
        EntityContext = Filename,
        ContentId = AVAID,
        TargetValue = Custom1,
        TargetTitle = Custom2,
        SecondaryEntityId = Custom3,
        SecondaryEntityValue = Custom4,

        // Slot numbers the stream event activity writes.
        Dimension10 = StreamServerID,
        Dimension11 = StreamDefinitionID,
        Dimension12 = StreamServerName,
        Dimension13 = StreamDefinitionName,
        Dimension14 = Custom3,

        // Plug-in document and element dimensions, after the twenty slots above.
        ApplicationInstance = 20,
        DocumentIfcGuid,
        UserElementId,
        DocumentType = ApplicationInstance,
        IFCGuid = DocumentIfcGuid,
        BuildingGuid = DocumentIfcGuid,
        ElementID = UserElementId,
        TemplateName = UserElementId,

        // Plug-in content dimensions.
        FamilyType,
        FamilyCategory,
        FamilyName,
        FamilyCreator,
        FamilyModelReference
    }
}
