/*
 * Picks a data template from an ItemViewModel's ItemType: Family and Sheet get ExpandTemplate,
 * SystemFamily gets SimpleTemplate, and Assembly, Group, Schedule and Links get
 * NavigateChildTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Controls
{
    public class ElementTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NavigateParentTemplate { get; set; }
        public DataTemplate NavigateChildTemplate { get; set; }
        public DataTemplate SimpleTemplate { get; set; }
        public DataTemplate ExpandTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ItemViewModel)
            {
                switch ((item as ItemViewModel).ItemType)
                {
                    case ItemType.Family:
                        return ExpandTemplate;
                    case ItemType.Sheet:
                        return ExpandTemplate;
                    case ItemType.SystemFamily:
                        return SimpleTemplate;
                    case ItemType.Assembly:
                        return NavigateChildTemplate;
                    case ItemType.Group:
                        return NavigateChildTemplate;
                    case ItemType.Schedule:
                        return NavigateChildTemplate;
                    case ItemType.Links:
                        return NavigateChildTemplate;
                    // Every other ItemType, including any value added to the enum later, gets
                    // NavigateParentTemplate, so a new type must be listed above to get a
                    // different template.
                    default:
                        return NavigateParentTemplate;
                }
            }

            // Items that are not an ItemViewModel, including null, fall back to SimpleTemplate.
            return SimpleTemplate;
        }
    }
}
