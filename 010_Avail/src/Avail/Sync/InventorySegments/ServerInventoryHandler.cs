using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;

namespace Avail.Sync.InventorySegments
{
    /// <summary>
    /// Server side: compares the versions in inbound inventory segments with the processor's
    /// catalog and posts full objects or deletes.
    /// </summary>
    class ServerInventoryHandler : IInventoryHandler
    {
        #region Fields
        const int OBJECT_NOT_EXIST = -1;
        #endregion

        #region Private methods

        private void ProcessInventoryInternal(Object segments)
        {
            //Process segments for each Application or Sync Object type 
            var segmentsGpByAgentId = (segments as List<MessageSegment>).GroupBy(segs => new { agent = segs.AgentID,
                                                                                               user = segs.UserID });
            foreach (var agentSegs in segmentsGpByAgentId)
            {
                //Get the Processor instance for the agent
                IChangeAgent processor = DataSyncController.InstanceIntern.GetProcessor(agentSegs.Key.agent);
                if (processor == null)
                {
                    continue;
                }

                //Catalog() for the partner/transceiver and sync object
                Dictionary<Guid, Int32> cSegs = processor.Catalog(agentSegs.Key.user);

                //Update segment status to Processing
                MessageSegment.MarkStatus(agentSegs,
                                          SegmentStatus.Processing);
                //1. For each record in cSegs if it exists on server then find its version and compare with the current one and if not the same then request the changes
                //               For each record in the cSegs if it does not exist on our server then so need to ask again
                foreach (var segment in agentSegs)
                {
                    int cObjectVersion = 0;
                    // ObjectKey must hold a Guid, otherwise the cast throws.
                    if (cSegs.TryGetValue((Guid)segment.ObjectKey, out cObjectVersion)) // Found version on client
                    {
                        //Remove it from the collection
                        cSegs.Remove((Guid)segment.ObjectKey);

                        //if both versions are different get the full object
                        if (cObjectVersion > 0 && segment.Version != cObjectVersion)
                        {
                            processor.PostFullObjectAsChanges((Guid)segment.ObjectKey, segment.UserID);
                        }
                    }
                    else // Some one deleted the object on the client, if previously there then send the delete message
                    {
                        // The key is absent from the catalog; a delete is posted only when the
                        // segment reports a version above 0.
                        if (segment.Version > 0)
                        {
                            DataSyncController.Instance.PostDelete(segment.AgentID, segment.UserID, (Guid)segment.ObjectKey);
                        }
                    }
                }
                //2. For the remaining objects in cSegs ask for full objects
                foreach (var remainingSeg in cSegs)
                {
                    processor.PostFullObjectAsChanges(remainingSeg.Key, agentSegs.Key.user);
                }
            }
        }

        #endregion

        #region IInventoryHandler Members

        public void ProcessInventory(List<MessageSegment> inventorySegments)
        {
            ProcessInventoryInternal(inventorySegments);
        }

        public void ProcessInventoryAsync(List<MessageSegment> inboundSegments)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessInventoryInternal), inboundSegments);
        }
        #endregion
    }

}
