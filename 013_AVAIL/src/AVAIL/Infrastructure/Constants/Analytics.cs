/*
 * Defines the fixed strings that label analytics events: the source application, the source mode
 * within it, and an event's category, action and label. NON_USER_EVENTS lists category, action and
 * label triples built from these strings, so code can test whether a triple belongs to that set.
 * Several constants share a value, such as Stream for a source, a source mode and a category. A
 * recorded string alone therefore does not show which constant produced it.
 */
using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Constants;

public class Analytics
{
    // Sources
    public const string SOURCE_AVAIL = "AVAIL";
    /// <summary>
    /// Values are readable text with spaces and case kept; the tuple lookup in NON_USER_EVENTS
    /// compares them exactly and case-sensitively.
    /// </summary>
    public const string SOURCE_PLUGIN = "AVAIL for Revit";
    public const string SOURCE_STREAM = "Stream";

    // Source Modes
    public const string SOURCE_MODE_CHANNELS = "Channels";
    /// <summary>
    /// Some source modes share their text with other groups. Marketplace, Mass Tag Editor and
    /// Stream Creation Wizard also appear as categories, and Stream also appears as both a source
    /// and a category.
    /// </summary>
    public const string SOURCE_MODE_CONTENT_VIEW = "Content View";
    public const string SOURCE_MODE_GLOBAL_SEARCH = "Global Search";
    public const string SOURCE_MODE_CONTENT_TAG_EDITOR = "Content Tag Editor";
    public const string SOURCE_MODE_INDEXING_WIZARD = "Indexing Wizard";
    public const string SOURCE_MODE_MARKETPLACE = "Marketplace";
    public const string SOURCE_MODE_MASS_TAG_EDITOR = "Mass Tag Editor";
    /// <summary>
    /// The constant names say plugin content and plugin project, but the string values are Content
    /// Mode and Navigation Mode.
    /// </summary>
    public const string SOURCE_MODE_PLUGIN_CONTENT = "Content Mode";
    public const string SOURCE_MODE_PLUGIN_PROJECT = "Navigation Mode";
    public const string SOURCE_MODE_SETTINGS = "Settings";
    public const string SOURCE_MODE_SHARED_WITH_ME = "Shared with Me";
    public const string SOURCE_MODE_STREAM = "Stream";
    public const string SOURCE_MODE_STREAM_CREATION_WIZARD = "Stream Creation Wizard";


    // Categories
    // These categories *must* be defined here, including all three components (Category, Action, Label),
    // in order to be set as user events
    public const string CATEGORY_APPLICATION = "Application";
    /// <summary>
    /// Categories fill the first tuple position in NON_USER_EVENTS. Copy Channel, Marketplace,
    /// Search, Stream Creation Wizard and Stream Tab have no entry there.
    /// </summary>
    public const string CATEGORY_CHANNEL = "Channel";
    public const string CATEGORY_COPY_CHANNEL = "Copy Channel";
    public const string CATEGORY_GLOBAL_CHANNEL = "Global Channel";
    public const string CATEGORY_KEY_EDITOR = "Key Editor";
    public const string CATEGORY_MARKETPLACE = "Marketplace";
    public const string CATEGORY_MASS_TAG_EDITOR = "Mass Tag Editor";
    public const string CATEGORY_SEARCH = "Search"; //DEPRECATED
    public const string CATEGORY_SIDE_PANEL = "Side Panel";
    public const string CATEGORY_STREAM = "Stream";
    public const string CATEGORY_STREAM_CREATION_WIZARD = "Stream Creation Wizard";
    public const string CATEGORY_STREAM_TAB = "Stream Tab";
    public const string CATEGORY_TAG_EDITOR = "Tag Editor";


    // Actions
    public const string ACTION_ADD_COMMENT = "Add Comment";
    public const string ACTION_ADD_CONTENT = "Add Content";
    public const string ACTION_ADD_DIRECTORY = "Add Directory";
    public const string ACTION_ADD_FILTER = "Add Filter";
    public const string ACTION_ADD_FLAG = "Add Flag";
    public const string ACTION_ADD_TAGS = "Add Tags";
    public const string ACTION_ADD_KEY = "Add Key";
    public const string ACTION_ADD_KEYS = "Add Keys";
    public const string ACTION_CANCEL_CREATE_DEFINITION = "Cancel Create Definition";
    public const string ACTION_CANCEL_EDIT_DEFINITION = "Cancel Edit Definition";
    public const string ACTION_CHANGE_FILTERED = "Change Filtered";
    public const string ACTION_CHANGE_POSTS = "Change Posts";
    /// <summary>
    /// The name and the value differ here: the text is Channel Filter Selected, and the Global
    /// Channel entry of NON_USER_EVENTS holds that text.
    /// </summary>
    public const string ACTION_CHANNEL_SELECTED = "Channel Filter Selected";
    public const string ACTION_CLOSE = "Close";
    public const string ACTION_COPY_CONTENT = "Copy Content";
    public const string ACTION_CREATE = "Create";
    public const string ACTION_CREATE_DEFINITION = "Create Definition";
    public const string ACTION_CREATE_CHANNEL_LINK = "Create Channel Link";
    public const string ACTION_CREATE_CONTENT_LINK = "Create Content Link";
    public const string ACTION_DELETE = "Delete";
    public const string ACTION_DELETE_COMMENT = "Delete Comment";
    public const string ACTION_DELETE_CONTENT = "Delete Content";
    public const string ACTION_DELETE_DEFINITION = "Delete Definition";
    public const string ACTION_DELETE_KEY = "Delete Key";
    public const string ACTION_DELETE_KEYS = "Delete Keys";
    public const string ACTION_DELETE_TAG = "Delete Tag";
    public const string ACTION_DELETE_TAGS = "Delete Tags";
    public const string ACTION_DOWNLOAD = "Download";
    public const string ACTION_DRAG_CONTENT = "Drag Content";
    public const string ACTION_DRAG_FROM_CHANNEL = "Drag From Channel";
    public const string ACTION_EDIT = "Edit";
    public const string ACTION_EDIT_DEFINITION = "Edit Definition";
    public const string ACTION_LOAD_CONTENT = "Load Content";
    public const string ACTION_MOVE_CONTENT = "Move Content";
    public const string ACTION_OPEN = "Open";
    public const string ACTION_OPEN_CHANNEL_LINK = "Open Channel Link";
    public const string ACTION_OPEN_CONTENT = "Open Content";
    public const string ACTION_OPEN_CONTENT_LINK = "Open Content Link";
    public const string ACTION_OPEN_LOCATION = "Open Location";
    /// <summary>
    /// Has the same text as LABEL_PROPERTIES, so either constant matches the same tuple entry.
    /// </summary>
    public const string ACTION_PROPERTIES = "Properties";
    public const string ACTION_REFRESH = "Refresh";
    public const string ACTION_REMOVE_DIRECTORY = "Remove Directory";
    public const string ACTION_REMOVE_FILTER = "Remove Filter";
    public const string ACTION_REMOVE_FLAG = "Remove Flag";
    public const string ACTION_REMOVE_TAG = "Remove Tag";
    public const string ACTION_REMOVE_TAGS = "Remove Tags";
    public const string ACTION_RENAME_KEY = "Rename Key";
    public const string ACTION_SHARE = "Share";
    public const string ACTION_START = "Start";
    public const string ACTION_STOP = "Stop";
    public const string ACTION_SUBSCRIBE = "Subscribe";
    /// <summary>
    /// This is Add Tag, singular, unlike ACTION_ADD_TAGS. The Stream entry in NON_USER_EVENTS uses
    /// this one, so a Stream triple with Add Tags is not in the set.
    /// </summary>
    public const string ACTION_TAG_ADD = "Add Tag";
    public const string ACTION_TAG_DESELECTED = "Tag Deselected";
    public const string ACTION_TAG_SEARCH = "Tag Search";
    public const string ACTION_TAG_SELECTED = "Tag Selected";
    public const string ACTION_TEXT_SEARCH = "Text Search";
    public const string ACTION_UNSUBSCRIBE = "Unsubscribe";
    public const string ACTION_VERSION = "Version";
    public const string ACTION_VIEW = "View";
    public const string ACTION_VIEW_CONTENT = "View Content";
    public const string ACTION_VIEW_MODE = "View Mode";

    // Labels
    public const string LABEL_ADD_KEYS_COUNT = "Add Keys Count";
    public const string LABEL_CHANNEL_DETAILS = "Channel Details";
    public const string LABEL_COMMENTS = "Comments";
    public const string LABEL_DELETE_KEYS_COUNT = "Delete Keys Count";
    public const string LABEL_DOWNLOADS = "Downloads";
    public const string LABEL_PROPERTIES = "Properties";
    public const string LABEL_SELECTED_TAG_COUNT = "Selected Tag Count";
    public const string LABEL_SHARED_USERS = "Shared Users";
    public const string LABEL_TIME_ELAPSED = "Time Elapsed";

    /// <summary>
    /// The constructor is public and empty; instances hold no data, since every other member is
    /// const or static.
    /// </summary>
    public Analytics()
    {
    }

    /// <summary>
    /// Tuple compares all three items by value, using ordinal, case-sensitive string equality, so
    /// membership needs an exact match on category, action and label. A null label matches only
    /// null: (Channel, Refresh, null) is in the set, but (Channel, Refresh, Manual) is not. (Side
    /// Panel, Open, Comments) is present, while (Side Panel, Close, Comments) is absent because
    /// only Properties is listed for Close. The set holds 22 distinct triples.
    /// </summary>
    public static readonly HashSet<Tuple<string, string, string>> NON_USER_EVENTS =
    [
        new(CATEGORY_APPLICATION, ACTION_START, "Start"),
        new(CATEGORY_APPLICATION, ACTION_VERSION, null),
        new(CATEGORY_APPLICATION, ACTION_STOP, "Stop"),

        new(CATEGORY_CHANNEL, ACTION_VIEW_MODE, null),
        new(CATEGORY_CHANNEL, ACTION_LOAD_CONTENT, LABEL_TIME_ELAPSED),
        new(CATEGORY_CHANNEL, ACTION_DOWNLOAD, LABEL_SELECTED_TAG_COUNT),
        new(CATEGORY_CHANNEL, ACTION_REFRESH, null),

        new(CATEGORY_SIDE_PANEL, ACTION_CLOSE, LABEL_PROPERTIES),
        new(CATEGORY_SIDE_PANEL, ACTION_OPEN, LABEL_PROPERTIES),
        new(CATEGORY_SIDE_PANEL, ACTION_OPEN, LABEL_COMMENTS),
        new(CATEGORY_SIDE_PANEL, ACTION_OPEN, LABEL_DOWNLOADS),
        new(CATEGORY_SIDE_PANEL, ACTION_OPEN, LABEL_SHARED_USERS),

        new(CATEGORY_TAG_EDITOR, ACTION_OPEN, ACTION_OPEN),

        new(CATEGORY_KEY_EDITOR, ACTION_OPEN, ACTION_OPEN),
        new(CATEGORY_KEY_EDITOR, ACTION_ADD_KEYS, LABEL_ADD_KEYS_COUNT),
        new(CATEGORY_KEY_EDITOR, ACTION_DELETE_KEYS, LABEL_DELETE_KEYS_COUNT),

        new(CATEGORY_MASS_TAG_EDITOR, ACTION_OPEN, ACTION_OPEN),

        new(CATEGORY_STREAM, ACTION_VIEW, null),
        new(CATEGORY_STREAM, ACTION_EDIT_DEFINITION, null),
        new(CATEGORY_STREAM, ACTION_TAG_ADD, null),
        new(CATEGORY_STREAM, ACTION_REMOVE_TAG, null),
        
        new(CATEGORY_GLOBAL_CHANNEL, ACTION_CHANNEL_SELECTED, null)
    ];
}
