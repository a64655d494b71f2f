/*
 * Turns the beacon service's event-based update query into an awaitable Task, and formats a
 * Version as a four-part dotted string.
 */
using System.Threading.Tasks;
using ArchVision.Beacon;

namespace Avail.Updater
{
    public static class BeaconExtensions
    {
        public static Task<UpdateInfo[]> CheckAvailableUpdatesAsync(this Service beaconService, UpdateQuery[] queries)
        {
            var tcs = new TaskCompletionSource<UpdateInfo[]>();
            // The handler is attached before the query starts, so a synchronously raised result
            // still completes the task; TrySetResult ignores any later raise.
            beaconService.HandleQueryResults += results => tcs.TrySetResult(results);
            beaconService.CheckAvailableUpdates(queries);
            return tcs.Task;
        }

        public static string FileVersion(this Version version)
        {
            return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
        }
    }
}
