/*
 * Fans a change segment out to every user the routable object lists for it, posting one copy per
 * user through the listener's posting strategy.
 */
using Avail.Sync.DataStore.RefData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.Sync.Routing
{
    /// <summary>
    /// Handles the routing of outbound segments. 
    /// </summary>
    internal class Router
    {
        private InboundMessageListener _container;
        private IRoutable _routerObj;

        /// <summary>
        /// Handles the distribution of change messages. 
        /// </summary>
        internal Router(InboundMessageListener container, IRoutable routerObj)
        {
            this._container = container;
            this._routerObj = routerObj;
        }

        internal void Distribute(object state, IEnumerable<string> involvedUsers)
        {
            MessageSegment segment = state as MessageSegment;
            // state must be a MessageSegment with an ObjectKey, and the list and version are read
            // once and shared by every copy.
            List<string> users = this._routerObj.GetDistributionList(segment.ObjectKey.Value);
            int version = this._routerObj.GetVersion(segment.ObjectKey.Value);
            foreach (string id in users)
            {
                // Users named in involvedUsers get their copy as Pending. Everyone else goes
                // through the overload without a status, which the posting strategies here turn
                // into New, and a null involvedUsers sends every copy that way.
                if (involvedUsers != null && involvedUsers.Contains(id))
                {
                    this._container.Poster.PostChanges(segment.AgentID, id, segment.ObjectKey.Value, version, segment.Changes, segment.ChangeAction, segment.TransactionID, segment.Sequence, segment.TransactionCount, SegmentStatus.Pending);
                }
                else
                {
                    this._container.Poster.PostChanges(segment.AgentID, id, segment.ObjectKey.Value, version, segment.Changes, segment.ChangeAction, segment.TransactionID, segment.Sequence, segment.TransactionCount);
                }
            }
        }
    }
}
