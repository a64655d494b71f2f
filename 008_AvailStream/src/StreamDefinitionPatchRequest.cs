namespace Avail.Stream
{
    /// <summary>
    /// A partial update of a stream definition that sets only its rescan state.
    /// </summary>
    public class StreamDefinitionPatchRequest : IStreamDefinitionPatchRequest
    {
        public StreamDefinitionRescanState RescanState { get; set; }

        public StreamDefinitionPatchRequest(StreamDefinitionRescanState rescanState)
        {
            RescanState = rescanState;
        }
    }
}
