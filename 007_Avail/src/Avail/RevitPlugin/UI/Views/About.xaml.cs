using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Events;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Helpers;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;


namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : DialogBase
    {
        public string ProductName
        {
            get { return _productName; }

            set { Set(ref _productName, value); }
        }


        public string ProductVersion
        {
            get { return _version; }

            set { Set(ref _version, value); }
        }


        public string Copyright
        {
            get { return _copyright; }

            set { Set(ref _copyright, value); }
        }

        public bool IsDebug
        {
            get { return _isDebug; }

            set { Set(ref _isDebug, value); }
        }

        public string NavigateUri
        {
            get { return "https://www.vendor.example"; }
        }

        private string _productName = string.Empty;
        private string _version = string.Empty;
        private string _copyright = string.Empty;
        private bool _isDebug;
        public About(string productName, string productVersion, string copyright)
        {
            InitializeComponent();
            // The backing fields are assigned directly, and the binding picks the values up once
            // DataContext is set two lines below.
            _productName = productName;
            _version = productVersion;
            _copyright = copyright;
            DataContext = this;
            Topmost = true;

            try
            {
                var config = new ConfigFile(Constants.CONFIG_FILE_PATH);
                var settings = config.GetSection<GeneralSettingsSection>("GeneralSettings");
                // The comparison is exact and case-sensitive, so a level such as "debug" leaves
                // the checkbox at its XAML default.
                if (settings.LoggerLevel != null && settings.LoggerLevel == "DEBUG")
                {
                    LoggerCheckBox.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The target comes from the clicked Hyperlink's own NavigateUri, so whatever the
                // XAML binds there is what gets opened.
                Process.Start(new ProcessStartInfo(((Hyperlink)sender).NavigateUri.ToString()));
                // The event is marked handled only after the process starts, so a failed launch
                // leaves it unhandled.
                e.Handled = true;
            }
            catch(Exception ex)
            {
                LOG.Error("Error launching www.vendor.example. ERROR ", ex);
            }
        }


        private void LogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Explorer's /select switch opens the containing folder with the log file
                // highlighted, and the quotes keep paths with spaces as one argument.
                Process.Start("explorer.exe", $@"/select,""{RevitApp.LogFileLocation}""");
                e.Handled = true;
            }
            catch(Exception ex)
            {
                LOG.Error("Error launching log file location. ERROR ", ex);
            }
        }

        private void LoggerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            EventAggregator.GetEvent<AvailEvents.ChangeLoggerLevelEvent>().Publish(new AvailEvents.ChangeLoggerLevelEventArgs() { LoggerLevel = "DEBUG" });
        }

        private void LoggerCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unticking always publishes INFO rather than restoring whatever level was configured
            // before.
            EventAggregator.GetEvent<AvailEvents.ChangeLoggerLevelEvent>().Publish(new AvailEvents.ChangeLoggerLevelEventArgs() { LoggerLevel = "INFO" });
        }

        private void ExperimentalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            EventAggregator.GetEvent<AvailEvents.EnableExperimentalEvent>().Publish(new AvailEvents.EnableExperimentalEventArgs() { IsEnabled = true });
        }

        private void ExperimentalCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            EventAggregator.GetEvent<AvailEvents.EnableExperimentalEvent>().Publish(new AvailEvents.EnableExperimentalEventArgs() { IsEnabled = false });
        }
    }
}
