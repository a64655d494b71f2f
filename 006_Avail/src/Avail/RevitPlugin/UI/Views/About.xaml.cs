using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Events.AvailEvents;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Helpers;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Avail.RevitPlugin.UI.Views
{
  public partial class About: DialogBase
  {
    private string _productName = string.Empty;
    private string _version = string.Empty;
    private string _copyright = string.Empty;
    private bool _isDebug;

    public About(string productName, string productVersion, string copyright)
    {
      InitializeComponent();

      _productName = productName;
      _version = productVersion;
      _copyright = copyright;

      DataContext = this;
      Topmost = true;

      try
      {
        var configFile = new ConfigFile(Constants.CONFIG_FILE_PATH);
        var generalSettings = configFile.GetSection<GeneralSettingsSection>("GeneralSettings");

        // Only the exact text DEBUG checks the box; any other level, such as INFO, leaves the box
        // in its XAML state.
        if (!string.IsNullOrEmpty(generalSettings.LoggerLevel) && generalSettings.LoggerLevel == "DEBUG")
        {
          LoggerCheckBox.IsChecked = true;
        }
      }
      catch (Exception ex)
      {
        // Any exception while reading settings is logged, and the dialog still opens.
        LOG.Error(ex);
      }
    }

    public string ProductName
    {
      get => _productName;
      set => Set(ref _productName, value);
    }

    public string ProductVersion
    {
      get => _version;
      set => Set(ref _version, value);
    }

    public string Copyright
    {
      get => _copyright;
      set => Set(ref _copyright, value);
    }

    public bool IsDebug
    {
      get => _isDebug;
      set => Set(ref _isDebug, value);
    }

    public string NavigateUri => "https://www.contenthub.example";

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      try
      {
        // Launches whatever URI the clicked Hyperlink carries, so the target is set in markup
        // rather than here; Handled is set only after a successful launch.
        Process.Start(new ProcessStartInfo(((Hyperlink) sender).NavigateUri.ToString()));
        e.Handled = true;
      }
      catch (Exception ex)
      {
        LOG.Error("Error launching contenthub.example. ERROR ", ex);
      }
    }

    private void LogButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The /select, switch makes Explorer open the containing folder with the log file
        // highlighted; the quotes keep a path with spaces as one argument.
        Process.Start("explorer.exe", "/select,\"" + RevitApp.LogFileLocation + "\"");
        e.Handled = true;
      }
      catch (Exception ex)
      {
        LOG.Error("Error launching log file location. ERROR ", ex);
      }
    }

    private void LoggerCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      // Checking requests DEBUG level and unchecking requests INFO, so the box maps onto exactly
      // two levels.
      EventAggregator.GetEvent<ChangeLoggerLevelEvent>().Publish(new ChangeLoggerLevelEventArgs { LoggerLevel = "DEBUG" });
    }

    private void LoggerCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      EventAggregator.GetEvent<ChangeLoggerLevelEvent>().Publish(new ChangeLoggerLevelEventArgs { LoggerLevel = "INFO" });
    }

    private void ExperimentalCheckBox_Checked(object sender, RoutedEventArgs e)
    {
      // Publishes true or false with no other state, so subscribers receive only the box's new
      // value.
      EventAggregator.GetEvent<EnableExperimentalEvent>().Publish(new EnableExperimentalEventArgs { IsEnabled = true });
    }

    private void ExperimentalCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      EventAggregator.GetEvent<EnableExperimentalEvent>().Publish(new EnableExperimentalEventArgs { IsEnabled = false });
    }
  }
}
