/*
 * Adds an item for each group type that can be copied. SetupGroups fetches the dictionary from
 * group type Id to group instances once and passes it to the two-argument BuildGroupItem. The
 * one-argument overload, used by BuildItem for a single new type, queries the document for that
 * type's instances instead.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupGroups(UIApplication application)
        {
            try
            {
                IEnumerable<GroupType> groups = application.ActiveUIDocument.Document.GetGroups();
                // Built once so that each group type looks up its instances in memory, rather than
                // running one document query per type.
                var groupDictionary = application.ActiveUIDocument.Document.GetGroupsDictionary();

                foreach (GroupType group in groups)
                {
                    ItemViewModel item = BuildGroupItem(group, groupDictionary);
                    if (item != null)
                    {
                        ProjectData.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        static ItemViewModel BuildGroupItem(GroupType group, Dictionary<ElementId, List<Group>> dictionary)
        {
            ItemViewModel item = null;

            // Types that cannot be copied get no item, and both callers skip the null return.
            if (group.CanBeCopied)
            {
                item = new ItemViewModel(group);
                // A type with no placed groups is absent from the dictionary. It gets an empty
                // list, which gives Unselected status and a count of 0.
                if (!dictionary.TryGetValue(group.Id, out List<Group> instances))
                {
                    instances = new List<Group>();
                }

                BuildSelectedGroupInstances(RevitApp.UIApplication, item, instances, false);
            }

            return item;
        }

        static ItemViewModel BuildGroupItem(GroupType group)
        {
            ItemViewModel item = null;

            if (group.CanBeCopied)
            {
                item = new ItemViewModel(group);

                BuildSelectedGroupInstances(RevitApp.UIApplication, item, false);
            }

            return item;
        }
    }
}
