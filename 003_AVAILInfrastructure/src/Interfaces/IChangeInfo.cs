/*
 * Maps Guid content ids to string values for one change.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IChangeInfo
    {
        Dictionary<System.Guid, string> Content { get; set; }
    }
}
