using System;
using System.ComponentModel;

namespace AVAIL.Infrastructure
{
    public enum ConditionalOperator
    {
        Greater,
        GreaterEqual,
        Lesser,
        LesserEqual,
        Equal,
        BadOperator
    }

    public enum FilterAppliesTo
    {
        /// <summary>
        /// The Description text is the label shown in the UI, while code uses the member name.
        /// </summary>
        [Description("Files")]
        Filenames,

        [Description("Folders")]
        Directories,

        // Names the desktop UI uses for the same two values.
        [Description("Files")]
        File = Filenames,

        [Description("Folders")]
        Directory = Directories
    }

    public enum FilterAssociation
    {
        NONE,
        AND,
        OR,
        None = NONE,
        And = AND,
        Or = OR
    }

    public enum FilterFunction
    {
        /// <summary>
        /// Display and Description labels differ in capitalization. Keep both in step when editing
        /// a label.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Containing")]
        [Description("Containing")]
        Containing,

        [System.ComponentModel.DataAnnotations.Display(Name = "Ends With")]
        [Description("Ends with")]
        EndsWith,

        [System.ComponentModel.DataAnnotations.Display(Name = "Begins With")]
        [Description("Begins with")]
        BeginsWith,

        [System.ComponentModel.DataAnnotations.Display(Name = "Regular Expression")]
        [Description("Regular expression")]
        RegularExpression,

        [System.ComponentModel.DataAnnotations.Display(Name = "Exactly Matching")]
        [Description("Exactly matching")]
        ExactlyMatching,

        [System.ComponentModel.DataAnnotations.Display(Name = "File Type")]
        [Description("File type")]
        FileType,

        [System.ComponentModel.DataAnnotations.Display(Name = "File Size")]
        [Description("File size")]
        FileSize,

        /// <summary>
        /// The previous function of a filter that no function comes before.
        /// </summary>
        Not,

        // Names the desktop UI uses; each equals the value above with the same meaning.
        [System.ComponentModel.DataAnnotations.Display(Name = "Containing")]
        [Description("Containing")]
        Contains = Containing,

        [System.ComponentModel.DataAnnotations.Display(Name = "Begins With")]
        [Description("Begins with")]
        StartsWith = BeginsWith,

        [System.ComponentModel.DataAnnotations.Display(Name = "Regular Expression")]
        [Description("Regular expression")]
        RegexMatch = RegularExpression,

        [System.ComponentModel.DataAnnotations.Display(Name = "Exactly Matching")]
        [Description("Exactly matching")]
        Matches = ExactlyMatching,

        /// <summary>
        /// FileSize matches files of at least the given size.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "File Size")]
        [Description("File size")]
        SizeGreaterThan = FileSize,

        None = Not,

        /// <summary>
        /// Matches files smaller than the given size (bytes).
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Size Less Than")]
        [Description("Size less than")]
        SizeLessThan
    }

    public enum FilterType
    {
        [Description("Include")]
        Include,

        [Description("Exclude")]
        Exclude
    }

    /// <summary>
    /// The members here are not independent bits. Running is 0, so HasFlag(Running) is always true.
    /// Waiting (3) equals Completed | WithErrors, so Waiting tests true for both.
    /// </summary>
    [Flags]
    public enum IndexJobStatusEnum
    {
        Running = 0b_0000_0000,
        Completed = 0b_0000_0001,
        WithErrors = 0b_0000_0010,
        Waiting = 0b_0000_0011,
        Cancelled = 0b_0000_0100,

        // Names the desktop UI uses for the same values.
        RUNNING = Running,
        InProcess = Running,
        DONE = Completed,
        Complete = Completed,
        ERROR = WithErrors,
        Error = WithErrors,
        IN_QUEUE = Waiting,
        CANCELLED = Cancelled
    }

    /// <summary>
    /// Each mode has its own bit, so modes can be combined and tested with HasFlag.
    /// </summary>
    [Flags]
    public enum MainRegionMode
    {
        CrossChannel = 0b_0000_0001,
        SearchResults = 0b_0000_0010,
        Channel = 0b_0000_0100,
        Stream = 0b_0000_1000,
        Palettes = 0b_0001_0000,
        Palette = 0b_0010_0000,
        Content = 0b_0100_0000,
        // Names the desktop's views and side panel items use: a view is one region, a panel item
        // lists every region it is shown in.
        Home = Channel,
        TagBrowser = Channel,
        Search = SearchResults,
        StreamDefinition = Stream,
        Downloads = CrossChannel | SearchResults | Channel | Stream | Palettes | Palette | Content,
        Details = CrossChannel | SearchResults | Channel | Palettes | Palette,
        TagEditor = Channel | SearchResults,
        Comments = Channel | SearchResults
    }

    public enum Operation
    {
        Add,
        Modify,
        Remove,
        None
    }

    public enum PreviewResetSenderEnum
    {
        OnHome,
        OnSearch,
        OnCollapse,
        OnDeselection,
        ViewModeChanged,
        Default,
        ContentSelection,
        SearchQuery,
        Comments,
        Both,
        PanelInitiated,
        UserInitiated
    }

    public enum PublishStatusEnum
    {
        [Description("None")]
        None,

        [Description("Pending")]
        Pending,

        [Description("Published")]
        Published,

        [Description("None")]
        NotPublished = None
    }

    /// <summary>
    /// Stopped is 0, so HasFlag(Stopped) is true for every value. Compare with == instead.
    /// </summary>
    [Flags]
    public enum StreamServerStatus
    {
        Stopped = 0,
        Running = 1,
        Paused = 2
    }

    /// <summary>
    /// The values are explicit, so they stay fixed if members are reordered.
    /// </summary>
    public enum VendorLicenseType
    {
        /// <summary>
        /// The vendor license is per user
        /// </summary>
        SingleUser = 0,

        /// <summary>
        /// The vendor license is per account, all members of this account will be able to utilize this license
        /// </summary>
        Account = 1
    }

    public enum ChangeLogType
    {
        Add,
        Remove,
        AddTag,
        EditTag,
        RemoveTag,
        Modify,
    }

    public enum ChannelPermissionEnum
    {
        Any,
        Readonly,
        Write
    }

    public enum ChannelStatusEnum
    {
        Any,
        NotSubscribed,
        Subscribed
    }

    public enum ChannelTypeEnum
    {
        Internal,
        Cloud,
        Marketplace,
        Instantiated,
        Connector,
        // Names the desktop's publish and connector code uses for the same kinds: a channel hosted
        // in the cloud, one published to the marketplace (community), a connector's channel.
        AdHoc = Cloud,
        Community = Marketplace,
        ConnectorChannel = Connector
    }

    public enum CornerStyle
    {
        Round,
        Square,
        Rounded = Round
    }

    public enum CreationStepsEnum
    {
        NameAndDescription,
        Directories,
        Filters,
        Tags,
        Schedule,

        // Names the stream wizard uses for its steps.
        CreateStep = NameAndDescription,
        MonitorStep = Directories,
        FilterStep = Filters,
        TagStep = Tags
    }

    public enum FolderStructureEnum
    {
        Full,
        None,
        ParentOnly,
        BelowRoot
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum IndexServiceStatusEnum
    {
        Unknown,
        Stopped,
        Idle,
        Working
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public enum JobContexts
    {
        BaseContext,
        AWS
    }

    public enum Layout
    {
        None,
        Grid,
        Banner,
        Loading,
        Vertical,
        List,
        File,
        SimpleFile
    }

    public enum ModuleState
    {
        NotStarted,
        LoadingTypes,
        ReadyForInitialization,
        Initializing,
        Initialized
    }

    public enum ScheduleEnum
    {
        Now,
        On
    }

    public enum SearchTypeEnum
    {
        CrossChannel,
        Channel,
        Stream
    }

    /// <summary>
    /// The positive values match HTTP status codes. Canceled uses -1, which HTTP never returns.
    /// </summary>
    public enum StatusCode
    {
        Canceled = -1,
        OK = 200,
        Accepted = 202,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        InternalServerError = 500
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }
}
