/*
 * Plain data holders describe a plugin project. PluginProject pairs a plugin id and version with a
 * Project settings record and the Element and Instance records listed with it.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models
{
    public class Element
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public int AccountId { get; set; }
        public int DesignId { get; set; }
        public string SynchId { get; set; }
        public string Entity { get; set; }
        public string ExchangeId { get; set; }
        public string Name { get; set; }
        public string Boundary { get; set; }
    }

    public class Instance
    {
        public string UniqueId { get; set; }
        public string ParentId { get; set; }
        public string Room { get; set; }
        public string Level { get; set; }
        public string Name { get; set; }
        public string ItemType { get; set; }
    }

    public class PluginProject
    {
        public Guid PluginId { get; set; }
        public string Version { get; set; }
        public Project Project { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance reports no elements rather than null until a
        /// caller assigns another value.
        /// </summary>
        public IEnumerable<Element> Elements { get; set; } = new List<Element>();
        /// <summary>
        /// Starts empty for the same reason as Elements.
        /// </summary>
        public IEnumerable<Instance> Instances { get; set; } = new List<Instance>();
    }
}
