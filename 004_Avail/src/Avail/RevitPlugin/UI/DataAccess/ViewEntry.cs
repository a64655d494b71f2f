/*
 * One recent view: its unique id and when it was last viewed.
 */
using System;

namespace Avail.RevitPlugin.UI.DataAccess
{
    public class ViewEntry
    {
        public string UniqueId { get; set; }
        public DateTime LastViewed { get; set; }
    }
}
