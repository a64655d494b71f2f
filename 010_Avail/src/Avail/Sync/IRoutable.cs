using System;
using System.Collections.Generic;

namespace Avail.Sync
{
  public interface IRoutable
  {
    /// <summary>
    /// Agent IDs that should receive the object's changes.
    /// </summary>
    List<String> GetDistributionList(Guid objectKey);
    int GetVersion(Guid objectKey);

    /// <summary>
    /// Queues data to be sent to a change agent.
    /// </summary>
    void Distribute(Guid objectKey, String agentID, Dictionary<String,String> changes);
    /// <summary>
    /// Queues data without waiting.
    /// </summary>
    void DistributeAsync(Guid objectKey, String agentID, Dictionary<String, String> changes);
    void StopSignal();

  }
}
