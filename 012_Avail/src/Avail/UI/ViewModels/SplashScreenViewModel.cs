/*
 * Empty view model for the splash screen, holding no state.
 */
namespace Avail.UI.ViewModels
{
    public class SplashScreenViewModel : ViewModelBase
    {
        public SplashScreenViewModel()
        {
        }
    }
}
