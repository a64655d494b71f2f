/*
 * Holds the title, name, description and button text of a simple create form and raises change
 * notifications through Set. The four-argument constructor fills every field at once, while the
 * parameterless one leaves all four as empty strings.
 */
namespace Avail.UI.ViewModels
{
    public class SimpleCreateViewModel : ViewModelBase
    {
        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }
        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }
        public string ButtonText
        {
            get { return _buttonText; }
            set { Set(ref _buttonText, value); }
        }

        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _title = string.Empty;
        private string _buttonText = string.Empty;

        public SimpleCreateViewModel()
        {

        }

        public SimpleCreateViewModel(string title, string name, string description, string buttonText)
        {
            Title = title;
            Name = name;
            Description = description;
            ButtonText = buttonText;
        }

        /// <summary>
        /// Blanks the title, name and description but leaves ButtonText as it was, so a reused form
        /// keeps its button label.
        /// </summary>
        public void Clear()
        {
            Title = string.Empty;
            Name = string.Empty;
            Description = string.Empty;
        }
    }
}
