/*
 * Patch payload carrying only a settable rescan state.
 */
namespace Avail.Stream
{
    public interface IStreamDefinitionPatchRequest
    {
        StreamDefinitionRescanState RescanState { get; set; }
    }
}
