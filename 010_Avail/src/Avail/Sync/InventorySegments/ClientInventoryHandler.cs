/*
 * Client-side inventory handling: the given inventory segments are marked Processing, then each
 * registered inventory processor is asked to catalog its data. The synchronous and thread-pool
 * entry points share one worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Avail.Sync.DataStore.RefData;
using Avail.Sync.Extensions;
using Avail.Sync.Packaging;

namespace Avail.Sync.InventorySegments
{
    internal class ClientInventoryHandler : IInventoryHandler
    {
        #region Constructors

        public ClientInventoryHandler()
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Takes Object so it can serve as the WaitCallback; the segments are only status-marked,
        /// and cataloguing runs for every processor key whichever agents the segments name.
        /// </summary>
        private void ProcessInventoryInternal(Object segments)
        {
            MessageSegment.MarkStatus(segments as List<MessageSegment>,
                                      DataStore.RefData.SegmentStatus.Processing);
            
            IChangeAgent processor = null;
            foreach (string pKey in DataSyncController.InstanceIntern.InventoryProcessors)
            {
                processor = DataSyncController.InstanceIntern.GetProcessor(pKey);
                // Keys with no registered processor are skipped.
                if (null != processor)
                {
                    //Perform Catalog for the Application
                    processor.Catalog();
                }
            }
        }

        #endregion
        #region IInventoryHandler Members

        public void ProcessInventory(List<MessageSegment> inventory)
        {
            ProcessInventoryInternal(inventory);
        }

        public void ProcessInventoryAsync(List<MessageSegment> segments)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessInventoryInternal), segments);
        }

        #endregion
    }

}
