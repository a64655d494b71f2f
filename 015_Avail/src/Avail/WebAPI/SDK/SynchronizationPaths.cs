/*
 * Provides the relative path used when saving a synchronization sequence.
 */
namespace Avail.WebAPI.SDK
{
    internal class SynchronizationPaths
    {
        public const string SYNCHRONIZATION = "Synchronizations";

        public static string SaveSynchronizationSequencePath()
        {
            return SYNCHRONIZATION;
        }
    }
}
