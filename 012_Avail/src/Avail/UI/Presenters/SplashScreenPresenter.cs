/*
 * Shows a splash window on its own STA thread and closes it no sooner than two seconds after it
 * appeared.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Avail.UI.Helpers;
using Avail.UI.Views;

namespace Avail.UI.Presenters
{
    public class SplashScreenPresenter
    {
        const int MINIMUM_SPLASH_TIME = 2000; //Splash Screen will stay up for 2 seconds

        private static Stopwatch mTimer = new Stopwatch();

        public static Views.SplashScreen SplashView { get; set; }

        public static void ShowDialog()
        {
            // A background thread cannot keep the process alive, and WPF windows need an STA
            // thread.
            System.Threading.Thread th = new System.Threading.Thread(DoShowDialog)
            {
                Name = "SplashThread",
                IsBackground = true
            };

            th.SetApartmentState(System.Threading.ApartmentState.STA);
            th.Start();

        }

        private static void DoShowDialog()
        {
            SplashView = new Views.SplashScreen();

            if (StartupArgs.Minimized)
            {
                SplashView.WindowState = WindowState.Minimized;
            }
            mTimer.Start();
            SplashView.ShowDialog();
        }

        public static async void CloseDialog()
        {
            // This is the remaining time: for example, 500 ms elapsed means a 1500 ms wait, and
            // past 2000 ms there is no wait.
            int wait = MINIMUM_SPLASH_TIME - (int)mTimer.ElapsedMilliseconds;

            if (wait > 0)
            {
                await Task.Delay(wait);
            }
            // The window belongs to the splash thread, so it is closed through its dispatcher.
            SplashView.Dispatcher.Invoke(DoCloseDialog);
        }

        private static void DoCloseDialog()
        {
            SplashView.Close();
        }
    }
}
