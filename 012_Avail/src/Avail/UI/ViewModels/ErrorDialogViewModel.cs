namespace Avail.UI.ViewModels
{
    /// <summary>
    /// This error dialog view model is used to hold dialog data.
    /// </summary>
    public class ErrorDialogViewModel : ViewModelBase
    {
        private string _title;
        private string _message;

        /// <summary>
        /// Gets the message property
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { Set(ref _message, value, "Message"); }
        }

        /// <summary>
        /// Gets the title property
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value, "Title"); }
        }


        /// <summary>
        /// Default constructor
        /// </summary>
        public ErrorDialogViewModel()
        {

        }

        /// <summary>
        /// Constructor with message and title
        /// </summary>
        /// <param name="message">message property</param>
        /// <param name="title">title property</param>
        public ErrorDialogViewModel(string message, string title)
            : this()
        {
            // The fields are set directly, with no change events, which is enough because nothing
            // is bound yet while the constructor runs.
            _message = message;
            _title = title;
        }
    }
}
