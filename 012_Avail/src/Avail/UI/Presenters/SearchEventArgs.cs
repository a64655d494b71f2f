using System;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// A search asked for from outside the app (the CAD plug-in sends it as JSON): the query and,
    /// optionally, the add-in application or channel group it is scoped to.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        public SearchEventArgs(string query, Guid? addinId = null, Guid? groupId = null)
        {
            Query = query;
            AddinId = addinId;
            GroupId = groupId;
        }

        public string Query { get; set; }

        public Guid? AddinId { get; set; }

        public Guid? GroupId { get; set; }
    }
}
