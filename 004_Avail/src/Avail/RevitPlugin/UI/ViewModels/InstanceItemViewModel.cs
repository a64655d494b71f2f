/*
 * Builds list-row view models for single placed Revit elements, with one constructor per element
 * kind: groups, assemblies, family instances, tags, schedules placed on sheets, imports, and any
 * other element. Each constructor reads the element's level and owner view from its document, plus
 * room and host where they apply. It turns them into "Label: value" or "N/A" display strings and
 * builds a subtitle from whichever parts exist. The rest of the row comes from the element or from
 * the parent row, including the parent's image. Ids stay at InvalidElementId unless a lookup
 * succeeds, and the private view predicates compare views against those ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Common.Logging;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>Item within list displaying instance name; such as Instance Name.</summary>
    public class InstanceItemViewModel : ItemViewModel
    {
        /// <summary>Room name of the Instance if applicable.</summary>
        private string _roomName;

        /// <summary>Parent Level name of the Instance if applicable.</summary>
        private string _levelName;

        /// <summary>Host name of the Instance.</summary>
        private string _hostName;

        /// <summary>Owner View name of the Instance if applicable.</summary>
        private string _ownerViewName;

        /// <summary>Room name of the Instance if applicable.</summary>
        public string RoomName
        {
            get => _roomName;
            // The display-name properties go through the base Set helper. The id properties
            // further down write their fields directly instead.
            set => Set(ref _roomName, value);
        }

        /// <summary>Parent Level name of the Instance if applicable.</summary>
        public string LevelName
        {
            get => _levelName;
            // Holds the prefixed display form, such as "Level: L1" or "Level: N/A", never the bare
            // level name. The bare name only appears inside the subtitle text.
            set => Set(ref _levelName, value);
        }

        /// <summary>Host name of the Instance.</summary>
        public string HostName
        {
            get => _hostName;
            // Only the FamilyInstance constructor and the copy constructor assign this. For every
            // other element kind it stays null.
            set => Set(ref _hostName, value);
        }

        /// <summary>Owner View name of the Instance if applicable.</summary>
        public string OwnerViewName
        {
            get => _ownerViewName;
            // When a view exists this holds the view title with no "View:" prefix, unlike the
            // level and room names.
            set => Set(ref _ownerViewName, value);
        }

        /// <summary>Room containing the Instance if applicable.</summary>
        private ElementId _roomId = ElementId.InvalidElementId;

        /// <summary>Level containing the Instance if applicable.</summary>
        private ElementId _levelId = ElementId.InvalidElementId;

        /// <summary>Host ID of the Instance.</summary>
        private ElementId _hostId = ElementId.InvalidElementId;

        /// <summary>Owner View ID of the Instance if applicable.</summary>
        private ElementId _ownerViewId = ElementId.InvalidElementId;

        /// <summary>Room containing the Instance if applicable.</summary>
        public ElementId RoomId
        {
            get => _roomId;
            // These are plain field writes. The ids are lookup keys filled by the constructors and
            // compared by the view predicates, not display values.
            set => _roomId = value;
        }

        /// <summary>Level containing the Instance if applicable.</summary>
        public ElementId LevelId
        {
            get => _levelId;
            set => _levelId = value;
        }

        /// <summary>Host ID of the Instance.</summary>
        public ElementId HostId
        {
            get => _hostId;
            // Only the FamilyInstance constructor and the copy constructor assign this. For every
            // other element kind it keeps InvalidElementId from its initializer.
            set => _hostId = value;
        }

        /// <summary>Owner View ID of the Instance if applicable.</summary>
        public ElementId OwnerViewId
        {
            get => _ownerViewId;
            // For a schedule placed on a sheet this holds the sheet's id rather than the schedule
            // view's, when a matching sheet is found.
            set => _ownerViewId = value;
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(Group instance, ItemViewModel parentListItem)
        {
            // Subtitle
            string levelName = string.Empty;
            // GetElement runs before the LevelId check. The "is Level" test rejects an id that
            // resolves to nothing or to a non-level element, and in those cases LevelId keeps
            // InvalidElementId.
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                // LevelId is written only on a successful lookup, so an invalid id is a reliable
                // sign that no level was found.
                LevelId = level.Id;
            }

            string ownerName = string.Empty;
            // Only view-specific elements have an owner view, such as detail groups drawn in one
            // view. Model groups leave ownerName empty and OwnerViewId invalid.
            if (instance.ViewSpecific)
            {
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                // The view's Title, not its Name, is what gets displayed. It becomes both the tail
                // of the subtitle and OwnerViewName.
                ownerName = view.Title;
                OwnerViewId = view.Id;
            }

            // Get Room
            string roomName = string.Empty;
            // A null result from DetermineRoom leaves roomName empty, which produces "Room: N/A"
            // below. RoomId then keeps InvalidElementId.
            var room = instance.DetermineRoom();
            if (room != null)
            {
                roomName = room.Name;
                RoomId = room.Id;
            }

            // The template has three slots: the level part, a separator, and the owner view. Level
            // "L1" with view "Detail 3" gives "Level: L1  •  Detail 3". Level alone gives "Level:
            // L1", and neither gives an empty string. The separator appears only when both sides
            // are non-empty, so the text never starts or ends with a dot.
            var subTitle = "{0}{1}{2}";
            string levelTitle = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty;
            string splitText = !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty;
            string viewOwnerTitle = !string.IsNullOrEmpty(ownerName) ? ownerName : string.Empty;

            string instanceSubtitle = string.Format(subTitle, levelTitle, splitText, viewOwnerTitle);

            // Properties
            RoomName = !string.IsNullOrEmpty(roomName) ? $"Room: {roomName}" : "Room: N/A";
            // After these lines every display property holds text, either the prefixed value or
            // its "N/A" form. A bound field therefore never shows blank for a missing room, level
            // or view.
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.
            // When a group has neither a level nor an owner view, the formatted subtitle is empty.
            // The row then falls back to the group name as its second line.
            ItemSubTitle = !string.IsNullOrEmpty(instanceSubtitle) ? instanceSubtitle : instance.Name;                           // Subtitle.
            ItemType = ItemType.GroupInstance;                                             // ItemType to separate Families from Systems.
            ItemListType = ItemListType.Groups;                                            // Same ItemListType for lookup dictionary.
            // Rows are gathered under a header named after the group type. For example, type
            // "Lobby" gives the header "Lobby Instances".
            Category = $"{instance.GroupType.Name} Instances";	                           // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            GroupType = instance.GroupType;                                                // Revit GroupType.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            // The category's integer id is cast straight to the enum. Revit's built-in categories
            // use negative ids that match the BuiltInCategory values, and the category comes from
            // the group type rather than the instance.
            BuiltInCategory = (BuiltInCategory)instance.GroupType.Category.Id.IntegerValue;   // BuiltInCategory with int cast.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            // The constructor does not load the image. LazyProperty receives a delegate that calls
            // OnGetImage with ImagePath and the token it is handed, plus null as the second
            // argument.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.

            // Only assign a valid Primary DesignOption.
            var primaryOptions = instance.Document.GetDesignOptions()
                .Where(x => x.IsPrimary);
            // Elements in the main model have a null DesignOption and are left enabled by this
            // check. An element in an option that is not marked primary gets disabled.
            // primaryOptions is a deferred query, so it is evaluated when Any runs.
            if (instance.DesignOption != null && !primaryOptions.Any(x => x.Id == instance.DesignOption.Id))
            {
                // Only the Group constructor runs the design-option check. Every other constructor
                // leaves IsEnabled as the base class sets it.
                IsEnabled = false;
            }
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(AssemblyInstance instance, ItemViewModel parentListItem)
        {
            // Subtitle
            string levelName = string.Empty;
            // The level, owner-view and room lookups are the same as in the Group constructor.
            // Assemblies differ in the category header and in where the type comes from.
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                LevelId = level.Id;
            }

            string ownerName = string.Empty;
            // As with groups, OwnerViewId and ownerName are filled only for a view-specific
            // assembly. Otherwise they stay invalid and empty.
            if (instance.ViewSpecific)
            {
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                ownerName = view.Title;
                OwnerViewId = view.Id;
            }

            // Get Room
            string roomName = string.Empty;
            // Assemblies use the DetermineRoom call without arguments, like groups. A null result
            // gives "Room: N/A".
            var room = instance.DetermineRoom();
            if (room != null)
            {
                roomName = room.Name;
                RoomId = room.Id;
            }

            var subTitle = "{0}{1}{2}";
            string levelTitle = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty;
            string splitText = !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty;
            string viewOwnerTitle = !string.IsNullOrEmpty(ownerName) ? ownerName : string.Empty;

            // The subtitle composition matches the Group constructor. For example, level "L2" with
            // no owner view gives "Level: L2".
            string instanceSubtitle = string.Format(subTitle, levelTitle, splitText, viewOwnerTitle);

            // Properties
            RoomName = !string.IsNullOrEmpty(roomName) ? $"Room: {roomName}" : "Room: N/A";
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            // OwnerViewName falls back to "View: N/A" when the assembly is not view specific.
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.
            ItemSubTitle = !string.IsNullOrEmpty(instanceSubtitle) ? instanceSubtitle : instance.Name;                         // Subtitle.
            // Assemblies reuse the GroupInstance item type and the Groups list, so they sit in the
            // same lookup as group rows.
            ItemType = ItemType.GroupInstance;                                             // ItemType to separate Families from Systems.
            ItemListType = ItemListType.Groups;                                            // Same ItemListType for lookup dictionary.
            // The header uses AssemblyTypeName. A type named "Frame A" gives the header "Frame A
            // Instances".
            Category = $"{instance.AssemblyTypeName} Instances";	                       // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            // AssemblyType must be assigned before BuiltInCategory, because the next-but-one line
            // reads its Category. The assembly type is fetched through GetAssembly using the
            // instance's type id.
            AssemblyType = instance.Document.GetAssembly(instance.GetTypeId());            // Revit assembly type.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            BuiltInCategory = (BuiltInCategory)AssemblyType.Category.Id.IntegerValue;        // BuiltInCategory with int cast.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(FamilyInstance instance, ItemViewModel parentListItem)
        {
            // Subtitle
            string levelName = string.Empty;
            // Family instances also record a host, so four lookups run here: level, host, owner
            // view and room.
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                LevelId = level.Id;
            }

            string hostName = string.Empty;
            // Host is null for unhosted instances. In that case hostName stays empty, HostId keeps
            // InvalidElementId, and HostName becomes "Host: N/A".
            if (instance.Host != null)
            {
                hostName = instance.Host.Name;
                HostId = instance.Host.Id;
            }

            string ownerName = string.Empty;
            if (instance.ViewSpecific)
            {
                // The owner view is resolved the same way as for groups. Only view-specific family
                // instances, such as detail items, fill OwnerViewId.
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                ownerName = view.Title;
                OwnerViewId = view.Id;
            }

            // Get Room
            string roomName = string.Empty;
            // Unlike the group and assembly constructors, this DetermineRoom overload is given the
            // collection that GetRooms returns for the document.
            var room = instance.DetermineRoom(instance.Document.GetRooms());
            if (room != null)
            {
                roomName = room.Name;
                RoomId = room.Id;
            }

            // Instructional text from annotation parameters
            string instructionalText = string.Empty;
            // Only annotation symbols are searched for text. The first parameter present wins, in
            // the order "Instructional Text", "Text", "URL". A parameter that exists but holds no
            // string gives null from AsString, and the subtitle check below treats that the same
            // as empty.
            if (instance is AnnotationSymbol annotation)
            {
                if (annotation.ParametersMap.Contains("Instructional Text"))
                {
                    instructionalText = annotation.LookupParameter("Instructional Text").AsString();
                }
                else if (annotation.ParametersMap.Contains("Text"))
                {
                    instructionalText = annotation.LookupParameter("Text").AsString();
                }
                else if (annotation.ParametersMap.Contains("URL"))
                {
                    instructionalText = annotation.LookupParameter("URL").AsString();
                }
            }

            var subTitle = "{0}{1}{2}{3}{4}";
            string.Format(subTitle,
                !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty,
                !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(hostName) ? "  •  " : string.Empty,
                !string.IsNullOrEmpty(hostName) ? $"Host: {hostName}" : string.Empty,
                !string.IsNullOrEmpty(hostName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty,
                string.IsNullOrEmpty(ownerName) ? string.Empty : $"{ownerName}");

            // Properties
            RoomName = !string.IsNullOrEmpty(roomName) ? $"Room: {roomName}" : "Room: N/A";
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            // HostName gets a "Host:" prefix, or "Host: N/A" when the instance has no host.
            HostName = !string.IsNullOrEmpty(hostName) ? $"Host: {hostName}" : "Host: N/A";
            // This follows the other constructors: the bare view title when there is an owner
            // view, otherwise "View: N/A".
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.
            // The subtitle is the annotation text when one was found, otherwise the instance name.
            // Level, host and view reach the row only through their own properties.
            ItemSubTitle = !string.IsNullOrEmpty(instructionalText) ? instructionalText : instance.Name;                         // Subtitle.
            // The FamilyInstance item type with the FamilyTypes list puts this row among the
            // family rows.
            ItemType = ItemType.FamilyInstance;                                            // ItemType to separate Families from Systems.
            ItemListType = ItemListType.FamilyTypes;                                       // Same ItemListType for lookup dictionary.
            // The header is the family type name. A symbol named "36x84" gives "36x84 Instances".
            Category = $"{instance.Symbol.Name} Instances";                                // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            FamilySymbol = instance.Symbol;                                                // Revit FamilySymbol.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            // The category comes from the family, through Symbol.Family.FamilyCategory, rather
            // than from the instance's own Category.
            BuiltInCategory = (BuiltInCategory)instance.Symbol.Family.FamilyCategory.Id.IntegerValue; // BuiltInCategory with int cast.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(IndependentTag instance, ItemViewModel parentListItem)
        {
            // Id is set first. ItemTitle follows because the subtitle built below starts from it.
            Id = instance.Id;                                                              // Revit ElementId.

            // Title
            try
            {
                // Reading TagText can throw. Any exception falls back to the tag element's name,
                // so ItemTitle is always assigned.
                ItemTitle = instance.TagText;
            }
            catch
            {
                ItemTitle = instance.Name;
            }

            // Subtitle
            string levelName = string.Empty;
            // Tags get no room or host lookup, so RoomName and HostName stay null for this kind.
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                LevelId = level.Id;
            }

            string ownerName = string.Empty;
            if (instance.ViewSpecific)
            {
                // The owner view is usually the view the tag is drawn in. Its title becomes the
                // tail of the subtitle.
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                ownerName = view.Title;
                OwnerViewId = view.Id;
            }

            var subTitle = "{0}{1}{2}";
            string levelTitle = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty;
            string splitText = !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty;
            string viewOwnerTitle = !string.IsNullOrEmpty(ownerName) ? ownerName : string.Empty;

            string instanceSubtitle = string.Format(subTitle, levelTitle, splitText, viewOwnerTitle);

            // Properties
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            // Example: tag text "101" with level "L1" and view "Level 1 Plan" gives "101 • Level:
            // L1  •  Level 1 Plan". The first dot has single spaces around it and the inner one
            // has double spaces. With no level or view, the subtitle is the tag text alone.
            ItemSubTitle = !string.IsNullOrEmpty(instanceSubtitle) ? ItemTitle + " • " + instanceSubtitle : ItemTitle;                             // Subtitle.
            ItemType = ItemType.FamilyInstance;                                            // ItemType to separate Families from Systems.
            ItemListType = ItemListType.FamilyTypes;	                                   // Same ItemListType for lookup dictionary.
            // The header, category and image come from the parent row, not from the tag's own
            // type.
            Category = $"{parentListItem.ItemTitle} Instances";                            // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            // BuiltInCategory is inherited from the parent row instead of being read from the
            // element.
            BuiltInCategory = parentListItem.BuiltInCategory;                              // BuiltInCategory.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(ScheduleSheetInstance instance, ItemViewModel parentListItem)
        {
            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.

            // Subtitle
            string ownerName = string.Empty;
            // Schedules have no level lookup. The row shows the schedule name and the title of the
            // view or sheet that owns it.
            if (instance.ViewSpecific)
            {
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                // Among the sheets GetSheetsWithPlacedView returns for the owner view, the first
                // whose dependent view ids include this instance replaces the view, and that
                // sheet's title is shown. If no sheet matches, the owner view itself is used.
                var viewSheet = instance.Document.GetSheetsWithPlacedView(view)
                    .FirstOrDefault(x => x.GetDependentViewIds().Contains(instance.Id));
                if (viewSheet != null)
                {
                    view = viewSheet;
                }

                ownerName = view.Title;
                // OwnerViewId is taken after any replacement, so it holds the sheet id when a
                // sheet was matched.
                OwnerViewId = view.Id;
            }

            // Despite its name, splitText holds the whole subtitle. For example, schedule "Door
            // Schedule" on a sheet titled "A101 - Doors" gives "Door Schedule • A101 - Doors".
            // With no owner view the subtitle is the bare name.
            string splitText = !string.IsNullOrEmpty(ownerName) ? instance.Name + " • " + ownerName : instance.Name;

            // Properties
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            ItemSubTitle = splitText;
            // Schedules get their own item type and list, while the other kinds share the family
            // or group lists.
            ItemType = ItemType.Schedule;                                                  // ItemType to separate Families from Systems.
            ItemListType = ItemListType.Schedules;	                                   // Same ItemListType for lookup dictionary.
            // The header comes from the parent row's title. A parent titled "Door Schedule" gives
            // "Door Schedule Instances".
            Category = $"{parentListItem.ItemTitle} Instances";                            // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            BuiltInCategory = parentListItem.BuiltInCategory;                              // BuiltInCategory.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(ImportInstance instance, ItemViewModel parentListItem)
        {
            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.

            // Subtitle
            string levelName = string.Empty;
            // The level and owner-view lookups are the same as in the generic Element constructor.
            // Imports get no room or host lookup.
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                LevelId = level.Id;
            }

            string ownerName = string.Empty;
            if (instance.ViewSpecific)
            {
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                ownerName = view.Title;
                // OwnerViewId is filled only for a view-specific import. Otherwise it stays
                // InvalidElementId, and OwnerViewName reads "View: N/A".
                OwnerViewId = view.Id;
            }

            var subTitle = "{0}{1}{2}";
            string levelTitle = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty;
            string splitText = !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty;
            string viewOwnerTitle = !string.IsNullOrEmpty(ownerName) ? ownerName : string.Empty;

            string instanceSubtitle = string.Format(subTitle, levelTitle, splitText, viewOwnerTitle);

            // Properties
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            // The name is prefixed to the level and view text. An import "site.dwg" on level "L1"
            // with no owner view gives "site.dwg • Level: L1".
            ItemSubTitle = !string.IsNullOrEmpty(instanceSubtitle) ? instance.Name + " • " + instanceSubtitle : instance.Name;                           // Subtitle.
            // Imports are placed in the FamilyTypes list under the FamilyInstance item type,
            // alongside family rows.
            ItemType = ItemType.FamilyInstance;                                            // ItemType to separate Families from Systems.
            ItemListType = ItemListType.FamilyTypes;	                                   // Same ItemListType for lookup dictionary.
            Category = $"{parentListItem.ItemTitle} Instances";                            // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            // The category is copied from the parent row, as for tags, schedules and generic
            // elements.
            BuiltInCategory = parentListItem.BuiltInCategory;                              // BuiltInCategory.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Constructor.</summary>
        /// <param name="instance">Instance for item.</param>
        /// <param name="parentListItem">Parent list item.</param>
        public InstanceItemViewModel(Element instance, ItemViewModel parentListItem)
        {
            // This constructor covers any other element. It produces the same fields as the import
            // constructor, with header, category and image taken from the parent row.
            Id = instance.Id;                                                              // Revit ElementId.
            ItemTitle = instance.Name;                                                     // Title.

            // Subtitle
            string levelName = string.Empty;
            // For elements without a level, LevelId is InvalidElementId. The check then leaves
            // levelName empty, and LevelName becomes "Level: N/A".
            var level = instance.Document.GetElement(instance.LevelId);
            if (instance.LevelId != ElementId.InvalidElementId && level is Level)
            {
                levelName = level.Name;
                LevelId = level.Id;
            }

            string ownerName = string.Empty;
            if (instance.ViewSpecific)
            {
                var view = instance.Document.GetElement(instance.OwnerViewId) as View;
                ownerName = view.Title;
                OwnerViewId = view.Id;
            }

            var subTitle = "{0}{1}{2}";
            string levelTitle = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : string.Empty;
            string splitText = !string.IsNullOrEmpty(levelName) && !string.IsNullOrEmpty(ownerName) ? "  •  " : string.Empty;
            string viewOwnerTitle = !string.IsNullOrEmpty(ownerName) ? ownerName : string.Empty;

            // Same three-slot subtitle as above. View "Section 1" alone gives "Section 1", and it
            // is then prefixed with the element name below.
            string instanceSubtitle = string.Format(subTitle, levelTitle, splitText, viewOwnerTitle);

            // Properties
            LevelName = !string.IsNullOrEmpty(levelName) ? $"Level: {levelName}" : "Level: N/A";
            OwnerViewName = string.IsNullOrEmpty(ownerName) ? "View: N/A" : ownerName;

            ItemSubTitle = !string.IsNullOrEmpty(instanceSubtitle) ? instance.Name + " • " + instanceSubtitle : instance.Name;                           // Subtitle.
            // Generic elements are filed as family instances in the FamilyTypes list, whatever
            // their actual class.
            ItemType = ItemType.FamilyInstance;                                            // ItemType to separate Families from Systems.
            ItemListType = ItemListType.FamilyTypes;	                                   // Same ItemListType for lookup dictionary.
            Category = $"{parentListItem.ItemTitle} Instances";                            // Display text header.
            ItemImage = parentListItem.ItemImage;                                          // Avoid double loading from storage.
            TypeId = instance.GetTypeId();                                                 // GetTypeId.
            UniqueId = instance.UniqueId;                                                  // ElementId.UniqueId.
            ItemStatus = ItemStatus.None;                                                   // No status.
            InstanceIds = new List<ElementId> { instance.Id };                             // Single Instance ElementId.
            BuiltInCategory = parentListItem.BuiltInCategory;                              // BuiltInCategory.
            InstanceCount = 0;                                                             // Instance (View) count.
            Parent = parentListItem;                                                       // Parent ItemViewModel.
            // As in every constructor, the image delegate is built last, after ImagePath's inputs
            // such as Id and TypeId have been set.
            FastBitmap = new LazyProperty<object>(
                token => OnGetImage(ImagePath, token), null);                              // Asynchronously load BitmapSource.
        }

        /// <summary>Copy Constructor.</summary>
        /// <param name="instance">Instance to copy.</param>
        public InstanceItemViewModel(InstanceItemViewModel instance)
            : base(instance)
        {
            // The ids and display names of room, level, host and owner view are copied here.
            HostId = instance.HostId;
            // Nothing is re-read from the document. The copy keeps the room, level, host and view
            // that the original found when it was built.
            RoomId = instance.RoomId;
            LevelId = instance.LevelId;
            OwnerViewId = instance.OwnerViewId;
            // Name setters run through Set here as well, so the copy carries the prefixed display
            // forms exactly as the original holds them.
            LevelName = instance.LevelName;
            RoomName = instance.RoomName;
            HostName = instance.HostName;
            // The copied ids keep the view predicates working on the copy, because they compare
            // views against OwnerViewId, LevelId and Id.
            OwnerViewName = instance.OwnerViewName;
        }

        /// <summary>Owner only.</summary>
        private bool Owner(View x) => x.Id == OwnerViewId;

        /// <summary>Only default views, exclude templates.</summary>
        private bool Default(View x) => !x.IsTemplate && x.IsElementVisibleInView(Id);

        /// <summary>No unmodifiables, only views on the same level as the Instance.</summary>
        private bool NoUnmodifiables(View x) => x.GenLevel != null && x.GenLevel.Id == LevelId && !x.IsTemplate && x.IsElementVisibleInView(Id);

        /// <summary>No unmodifiables, only views on the same level as the Instance.</summary>
        private bool SameLevel(View x) => x.GenLevel != null && x.GenLevel.Id == LevelId && !x.IsTemplate && x.IsElementVisibleInView(Id);
    }
}
