using System.Collections.Generic;
using AVAIL.Elements.Models;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Extensions
{
    /// <summary>
    /// Turns the navigator's project and items into the element service's models, which the
    /// plug-in publishes for the desktop app.
    /// </summary>
    public static class ElementsTransformExtensions
    {
        public static Project Transform(this ProjectViewModel projectViewModel)
        {
            return new Project
            {
                Id = projectViewModel.ProjectId,
                Name = projectViewModel.Name,
                FilePath = projectViewModel.Filepath,
            };
        }

        /// <summary>
        /// Every item and, below it, its children (e.g. a family's types); a child's ParentId is
        /// its parent's unique id. Entity is the kind of item.
        /// </summary>
        public static IEnumerable<Element> Transform(this IEnumerable<ItemViewModel> items)
        {
            var elements = new List<Element>();
            foreach (var item in items)
            {
                Add(elements, item, (item.Parent as ItemViewModel)?.UniqueId);
            }

            return elements;
        }

        private static void Add(List<Element> elements, ItemViewModel item, string parentId)
        {
            elements.Add(new Element
            {
                Id = item.UniqueId,
                ParentId = parentId,
                Name = item.ItemTitle,
                Entity = item.ItemType.ToString(),
            });

            foreach (var child in item.Children)
            {
                Add(elements, child, item.UniqueId);
            }
        }
    }
}
