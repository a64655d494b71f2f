namespace Avail.UI.ViewModels
{
    /// <summary>
    /// The address of the web portal where the plan is managed (App.config "ManagePortalUrl").
    /// </summary>
    public class ManagePortalViewModel : ViewModelBase
    {
        private string _address;

        public string Address
        {
            get => _address;
            set => Set(ref _address, value);
        }
    }
}
