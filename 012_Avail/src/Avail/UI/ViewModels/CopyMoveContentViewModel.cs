/*
 * Adds copy and move flags, kept as plain auto-properties, to a channel-set view model.
 */
namespace Avail.UI.ViewModels
{
    public class CopyMoveContentViewModel : ChannelSetViewModel
    {
        public bool CopySelected { get; set; }
        public bool MoveSelected { get; set; }

        public CopyMoveContentViewModel()
        {

        }
    }
}
