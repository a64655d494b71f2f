using System;

namespace AVAIL.Elements.Models
{
    /// <summary>
    /// A host project; its id names the storage folder the project is written to.
    /// </summary>
    public class Project
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string FilePath { get; set; }
    }
}
