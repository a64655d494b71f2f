/*
 * Carries the channel name and an optional error log shown in a publish warning dialog.
 */
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class PublishWarningDialogViewModel : ViewModelBase
    {
        public string ChannelName
        {
            get => _channelName;
            set => Set(ref _channelName, value);
        }

        public string ErrorLog
        {
            get => _errorLog;
            set => Set(ref _errorLog, value);
        }

        private string _channelName;
        private string _errorLog;

        public PublishWarningDialogViewModel() { }

        /// <summary>
        /// Both channel constructors read channel.Name at once, so channel must be non-null; fields
        /// are written directly, raising no notifications.
        /// </summary>
        public PublishWarningDialogViewModel(IChannel channel)
        {
            _channelName = channel.Name;
        }

        public PublishWarningDialogViewModel(IChannel channel, string errorLog)
        {
            _channelName = channel.Name;
            _errorLog = errorLog;
        }
    }
}
