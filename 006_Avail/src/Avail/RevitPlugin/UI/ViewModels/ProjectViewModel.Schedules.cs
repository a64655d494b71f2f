/*
 * Adds one item per schedule, carrying the ids of the schedule's placements on sheets.
 * SetupSchedules groups every ScheduleSheetInstance by ScheduleId once and passes that dictionary
 * to BuildScheduleItem. The overload without a dictionary queries the document itself and serves a
 * single schedule added later through BuildItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupSchedules(UIApplication application)
        {
            try
            {
                IEnumerable<ViewSchedule> schedules = application.ActiveUIDocument.Document.GetSchedules();
                // Example: a schedule placed on two sheets maps to a two-element list, which gives
                // it Selected status and InstanceCount 2.
                var groupDictionary = application.ActiveUIDocument.Document.GetSheetScheduleSheetInstances()
                    .GroupBy(g => g.ScheduleId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                foreach (ViewSchedule schedule in schedules)
                {
                    ItemViewModel item = BuildScheduleItem(schedule, groupDictionary);
                    ProjectData.Add(item);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        ItemViewModel BuildScheduleItem(ViewSchedule viewSchedule, Dictionary<ElementId, List<ScheduleSheetInstance>> dictionary)
        {
            var item = new ItemViewModel(viewSchedule);
            // A schedule never placed on a sheet is missing from the dictionary. It gets an empty
            // list, so Unselected status and a count of 0.
            if (!dictionary.TryGetValue(viewSchedule.Id, out List<ScheduleSheetInstance> instances))
            {
                instances = new List<ScheduleSheetInstance>();
            }

            // Schedule ids filled here are read later by BuildViewsOnSheetList to decide which
            // sheets own the schedule.
            BuildSelectedScheduleInstances(RevitApp.UIApplication, item, instances, false);
            return item;
        }

        ItemViewModel BuildScheduleItem(ViewSchedule viewSchedule)
        {
            var item = new ItemViewModel(viewSchedule);

            BuildSelectedScheduleInstances(RevitApp.UIApplication, item, false);
            return item;
        }
    }
}
