/*
 * Holds the shared string constants of the tag generator: keys for tag fields, classification
 * scheme codes, host and file-type labels, Atom and part-atom identifiers, a pattern for backup
 * file names, and a table from category names to alternative names. The class is static, so code
 * reads these values directly without creating an object.
 */
using System.Collections.Generic;

namespace RevitTagGenerator
{
    public static class Constants
    {
        public const string ARCHVISION = "ArchVision";    
        public const string ATOM_NAMESPACE = "http://www.w3.org/2005/Atom";
        public const string PART_ATOM_SCHEMA = "urn:schemas-autodesk-com:partatom";
        public const string PART_ATOM_STREAM = "PartAtom";

        /// <summary>
        /// Matches names ending in a dot, exactly four digits, a dot and an rfa, rvt, rte or rft
        /// extension written all lower or all upper case. For example, Door.0003.rfa and
        /// Wall.0012.RVT match, while Door.0003.Rfa and Door.003.rfa do not. The leading ^.* lets
        /// any text, including further dots, come before the digits.
        /// </summary>
        public const string REGEX_BACKUP = @"^.*\.\d{4}\.(rfa|RFA|rvt|RVT|rte|RTE|rft|RFT)$";

        /// <summary>
        /// Field keys contain spaces and capitals, so any lookup must use exactly this spelling.
        /// </summary>
        public const string KEY_REVIT_VERSION = "Revit Version";
        public const string KEY_FAMILY_TYPE = "Family Type";
        public const string KEY_REVIT_CATEGORY = "Revit Category";
        public const string KEY_REVIT_SUBCATEGORY = "Revit Subcategory";
        public const string KEY_OMNICLASS_NUMBER = "OmniClass Number";
        public const string KEY_OMNICLASS_TITLE = "OmniClass Title";
        public const string KEY_MASTERFORMAT = "MasterFormat";
        public const string KEY_KEYNOTE = "Keynote";
        public const string KEY_ASSEMBLY_CODE = "Assembly Code";
        public const string KEY_CLASSIFICATION = "Classification";
        public const string KEY_LOAD_CLASSIFICATION = "Load Classification";
        public const string KEY_HOST = "Host";
        public const string KEY_FILETYPE = "File Type";

        /// <summary>
        /// Scheme identifiers are short lowercase codes, unlike the field keys above.
        /// </summary>
        public const string SCHEME_GROUPING = "grouping";
        public const string SCHEME_OMNICLASS = "oc1";
        public const string SCHEME_MASTERFORMAT_2004 = "mf04";

        /// <summary>
        /// Host labels pair five surface kinds with a separate "None" value.
        /// </summary>
        public const string HOST_WALL = "Wall";
        public const string HOST_FLOOR = "Floor";
        public const string HOST_FACE = "Face";
        public const string HOST_CEILING = "Ceiling";
        public const string HOST_ROOF = "Roof";
        public const string HOST_NONE = "None";
                       
        /// <summary>
        /// File-type labels include Backup, the kind of name REGEX_BACKUP recognizes, and Unknown.
        /// </summary>
        public const string FILETYPE_FAMILY = "Family";
        public const string FILETYPE_PROJECT = "Project";
        public const string FILETYPE_PROJECT_TEMPLATE = "Project Template";
        public const string FILETYPE_FAMILY_TEMPLATE = "Family Template";
        public const string FILETYPE_TYPE_CATALOG = "Type Catalog";
        public const string FILETYPE_BACKUP = "Backup";
        public const string FILETYPE_UNKNOWN = "Unknown";

        public const string CONSTRAINTS = "Constraints";

        /// <summary>
        /// Lists twelve of the field keys in a fixed order. KEY_FILETYPE is declared above but is
        /// not in this array. Being readonly fixes only the array reference, not its elements.
        /// </summary>
        public static readonly string[] DEFAULT_KEYS = {
            KEY_REVIT_VERSION,
            KEY_FAMILY_TYPE,
            KEY_REVIT_CATEGORY,
            KEY_REVIT_SUBCATEGORY,
            KEY_OMNICLASS_NUMBER,
            KEY_OMNICLASS_TITLE,
            KEY_MASTERFORMAT,
            KEY_KEYNOTE,
            KEY_ASSEMBLY_CODE,
            KEY_CLASSIFICATION,
            KEY_LOAD_CLASSIFICATION,
            KEY_HOST
        };

        /// <summary>
        /// Maps an English category name to alternative names. Most entries give one or two names
        /// in another language. Railings, Structural Rebar and Wires list English names, and
        /// Annotation Symbols gathers many tag, symbol, title-block and annotation names. The
        /// default string comparer is case-sensitive, so keys must match exactly. A duplicate key
        /// in this initializer would make the type initializer fail on first use of the class.
        /// </summary>
        public static readonly Dictionary<string, string[]> REVIT_CATEGORY_MAPPINGS =
            new Dictionary<string, string[]>()
            {
                { "Cable Tray Fittings", new[] { "电缆桥架配件" } },
                { "Conduit Fittings", new[] { "线管配件" } },
                { "Curtain Panels", new[] { "幕墙嵌板" } },
                { "Detail Items", new[] { "详图项目" } },
                { "Doors", new[] { "门" } },
                { "Electrical Equipment", new[] { "电气设备", "电气装置" } },
                { "Entourage", new[] { "环境" } },
                { "Furniture", new[] { "家具" } },
                { "Furniture Systems", new[] { "家具系统" } },
                { "Mass", new[] { "体量", "常规模型" } },                
                { "Plumbing Fixtures", new[] { "卫浴装置", "机械设备" } },
                { "Railings", new[] { "Balusters", "Supports", "Terminations" } },
                { "Structural Connections", new[] { "结构连接" } },
                { "Structural Rebar", new[] { "Rebar Shape" } },
                { "Wires", new[] { "Wire Tick Marks" } },
                { "Annotation Symbols", new[] { "Tags", "Symbol", "Symbols", "Head", "Heads", "Mark", "Marks", "Annotation", "Annotations", "Generic Annotations", "View Reference", "View Titles", "导线标记", "导线记号", "常规注释", "Title Blocks", "Titleblocks" } }
            };
    }
}
