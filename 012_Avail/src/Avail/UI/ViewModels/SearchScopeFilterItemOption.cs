/*
 * Holds one scope prefix offered in the search box, with its hint text and the command that runs
 * when the user picks it.
 */
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    public class SearchScopeFilterItemOption:ViewModelBase
    {
        private string _option;
        private string _secondaryText;

        private ICommand _selectCommand;

        public string Option
        {
            get
            {
                return _option;
            }

            set
            {
                Set(ref _option, value);
            }
        }

        public string SecondaryText
        {
            get
            {
                return _secondaryText;
            }

            set
            {
                Set(ref _secondaryText, value);
            }
        }

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set { Set(ref _selectCommand, value); }
        }

        /// <summary>
        /// Sets up the "in:" option, whose token the search view model uses to narrow channel and
        /// channel group results by name.
        /// </summary>
        public void CreateIn()
        {
            Option = "in:";
            SecondaryText = "Filter by Channel";
        }

        /// <summary>
        /// Sets up the "for:" option, whose token narrows application results by name.
        /// </summary>
        public void CreateFor()
        {
            Option = "for:";
            SecondaryText = "Filter by application";
        }
    }
}
