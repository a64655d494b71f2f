/*
 * Describes an analytics event with user, account and source fields, and a call that sets custom
 * dimensions.
 */
using AVAIL.Analytics;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IEventActivity
    {
        string UserID { get; set; }
        string AccountID { get; set; }
        string SourceApplication { get; set; }
        string SourceMode { get; set; }
          
        void SetCustomDimensions();
    }
}
