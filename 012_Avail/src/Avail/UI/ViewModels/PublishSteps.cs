using AVAIL.Infrastructure.Constants;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The steps of the publish wizard; the values are the step numbers of CloudConstants.
    /// </summary>
    public enum PublishSteps
    {
        Details = CloudConstants.DETAILS_STEP,
        Changes = CloudConstants.PUSH_CHANGES_STEP,
        Publish = CloudConstants.PUBLISH_CLOUD_STEP,
        Wait = CloudConstants.PUBLISH_WAIT,
        Errors = CloudConstants.PUBLISH_ERROR,
        VirtualizeThumbnails = CloudConstants.VIRTUALIZE_CHANNEL_STEP,
        VirtualizeSelectedThumbnails = CloudConstants.VIRTUALIZE_CONTENT_STEP,
        DeleteVirtualized = CloudConstants.DELETE_VIRTUALIZE_STEP,
        DeleteSelectedVirtualized = CloudConstants.DELETE_VIRTUALIZE_CONTENT_STEP
    }
}
