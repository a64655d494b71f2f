using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Events;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Hydrogen.Net.Core.Events
{
    /// <summary>
    /// Groups the content-related pub/sub events and their argument types as nested classes.
    /// </summary>
    public class ContentEvents
    {
        /// <summary>
        /// The payload holds the selected content and the current channel.
        /// </summary>
        public class SelectionChange : PubSubEvent<ContentSelectionArgs> { }
        public class Updated : PubSubEvent<ContentUpdatedArgs> { }

        /// <summary>
        /// The content as the server now holds it.
        /// </summary>
        public class ContentUpdatedArgs : EventArgs
        {
            public IContent Content { get; set; }
        }

        /// <summary>
        /// Published before the selection changes; carries no payload.
        /// </summary>
        public class PreSelectionChange : PubSubEvent { }

        /// <summary>
        /// The payload holds the content selected for preview and the current channel.
        /// </summary>
        public class PreviewSelection : PubSubEvent<ContentSelectionArgs> { }

        /// <summary>
        /// Asks for the current selection to be sent to the plug-in again; carries no payload.
        /// </summary>
        public class ResendPluginMessage : PubSubEvent { }
        /// <summary>
        /// Keeps the sequence reference as passed, without copying it. A lazy sequence is evaluated
        /// again each time a subscriber enumerates it.
        /// </summary>
        public class ContentSelectionArgs : EventArgs
        {
            public ContentSelectionArgs(IEnumerable<IContent> contentList, IChannel currentChannel)
            {
                content = contentList;
                channel = currentChannel;
            }
                
            public IEnumerable<IContent> content { get; set; }
            public IChannel channel { get; set; }
        }

        public class DownloadStartEventArgs : EventArgs
        {
            public DownloadStartEventArgs(IContent content, string downloadLocation)
            {
                Content = content;
                DownloadLocation = downloadLocation;
            }

            /// <summary>
            /// The setters are internal, so code outside this assembly can read these values but
            /// not change them.
            /// </summary>
            public IContent Content { get; internal set; }
            public string DownloadLocation { get; internal set; }
        }

        public class DownloadStart : PubSubEvent<DownloadStartEventArgs>{ }

        public class ContentScanComplete : PubSubEvent<ContentEventArgs> { }
        /// <summary>
        /// Unlike the other argument types, this does not derive from EventArgs and has no
        /// constructor. Every property starts null or false until it is set.
        /// </summary>
        public class ContentEventArgs
        {
            public bool IsFound { get; set; }
            public string Avaid { get; set; }
            public string BadPath { get; set; }
            public string NewPath { get; set; }
            public string NewTitle { get; set; }
        }

        public class DownloadProgressChangeEventArgs : EventArgs
        {
            /// <summary>
            /// Values are stored as given. ProgressPercentage is not computed from BytesReceived
            /// and TotalBytesToReceive, so it is only as consistent as the caller makes it.
            /// </summary>
            public DownloadProgressChangeEventArgs(long bytesReceived, IContent content, double progressPercentage, long totalBytesToReceieve, string downloadLocation)
            {
                BytesReceived = bytesReceived;
                Content = content;
                ProgressPercentage = progressPercentage;
                TotalBytesToReceive = totalBytesToReceieve;
                DownloadLocation = downloadLocation;
            }

            /// <summary>
            /// Gets the bytes received.
            /// </summary>
            /// <value>
            /// The bytes received.
            /// </value>
            public long BytesReceived { get; internal set; }

            /// <summary>
            /// Gets the content.
            /// </summary>
            /// <value>
            /// The content.
            /// </value>
            public IContent Content { get; internal set; }

            /// <summary>
            /// Gets the progress percentage.
            /// </summary>
            /// <value>
            /// The progress percentage.
            /// </value>
            public double ProgressPercentage { get; internal set; }

            /// <summary>
            /// Gets the total bytes to receive.
            /// </summary>
            /// <value>
            /// The total bytes to receive.
            /// </value>
            public long TotalBytesToReceive { get; internal set; }

            /// <summary>
            /// Gets the download location.
            /// </summary>
            /// <value>
            /// The download location.
            /// </value>
            public string DownloadLocation { get; internal set; }
        }

        public class DownloadProgressChanged : PubSubEvent<DownloadProgressChangeEventArgs> { }

        public class DownloadFinishedEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DownloadFinishedEventArgs" /> class.
            /// </summary>
            /// <param name="content">The content.</param>
            /// <param name="location">The location.</param>
            /// <param name="destinationChannel">The destination channel.</param>
            public DownloadFinishedEventArgs(IContent content, string location, IChannel destinationChannel = null)
            {
                this.Cancelled = false;
                this.Content = content;
                this.DestinationChannel = destinationChannel;
                DownloadLocation = location;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DownloadFinishedEventArgs" /> class.
            /// </summary>
            /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
            /// <param name="error">The error.</param>
            /// <param name="content">The content.</param>
            /// <param name="destinationChannel">The destination channel.</param>
            public DownloadFinishedEventArgs(bool cancelled, Exception error, IContent content, IChannel destinationChannel = null)
            {
                this.Cancelled = cancelled;
                this.Error = error;
                this.Content = content;
                this.DestinationChannel = destinationChannel;
            }

            /// <summary>
            /// Gets a value indicating whether this <see cref="DownloadFinishedEventArgs"/> is cancelled.
            /// </summary>
            /// <value>
            ///   <c>true</c> if cancelled; otherwise, <c>false</c>.
            /// </value>
            public bool Cancelled { get; internal set; }

            /// <summary>
            /// Gets the error.
            /// </summary>
            /// <value>
            /// The error.
            /// </value>
            public Exception Error { get; internal set; }

            /// <summary>
            /// Gets the content.
            /// </summary>
            /// <value>
            /// The content.
            /// </value>
            public IContent Content { get; internal set; }

            /// <summary>
            /// Gets the destination channel.
            /// </summary>
            /// <value>
            /// The destination channel.
            /// </value>
            public IChannel DestinationChannel { get; internal set; }

            /// <summary>
            /// Gets the download location.
            /// </summary>
            /// <value>
            /// The download location.
            /// </value>
            public string DownloadLocation { get; internal set; }

            /// <summary>
            /// The string form of the downloaded content's Id.
            /// </summary>
            public string RequestId => Content?.Id.ToString();

            public DownloadStatus Status => Cancelled ? DownloadStatus.Cancelled : Error != null ? DownloadStatus.Failed : DownloadStatus.Complete;

            /// <summary>
            /// The downloaded file's path.
            /// </summary>
            public string File { get; set; }

            /// <summary>
            /// Preview images made from the downloaded file, when the download produced any.
            /// </summary>
            public string SmallPreview { get; set; }
            public string LargePreview { get; set; }
        }

        public enum DownloadStatus
        {
            Complete,
            Cancelled,
            Failed
        }

        public class DownloadFinished : PubSubEvent<DownloadFinishedEventArgs> { }

        public class DownloadAuthorizationEventArgs : EventArgs
        {
            public DownloadAuthorizationEventArgs(bool isLicensed, string authenticationMessage)
            {
                IsLicensed = isLicensed;
                AuthenticationMessage = authenticationMessage;
            }

            public bool IsLicensed { get; internal set; }
            public string AuthenticationMessage { get; internal set; }
        }

        public class DownloadAuthorization : EventArgs { }

        /// <summary>
        /// Published with a plain EventArgs payload, so subscribers get no detail about the expired
        /// sign-in.
        /// </summary>
        public class ExpiredToken : PubSubEvent<EventArgs> { }

        /// <summary>
        /// Wraps the WPF routed-event arguments of an image failure, together with a preview type
        /// string.
        /// </summary>
        public class ImageFailedEventArgs
        {
            public ExceptionRoutedEventArgs ExceptionArgs { get; set; }
            public string PreviewType { get; set; }
        }

        /// <summary>
        /// Carries no payload, unlike SelectionChange.
        /// </summary>
        public class DeselectionChange : PubSubEvent { }
    }
}
