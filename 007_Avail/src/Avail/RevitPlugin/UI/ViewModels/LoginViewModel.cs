/*
 * Checks whether the AVAIL desktop application is present and whether its version is supported,
 * and exposes the product name and a login command for binding; the checks run once, from the
 * constructor.
 */
namespace Avail.RevitPlugin.UI.ViewModels;

using AVAIL.UI.Core.Helpers;
using Avail.RevitPlugin.UI.Helpers;
using AVAIL.UI.Core.ViewModels;
using System.Windows.Input;

public class LoginViewModel : ViewModelBase
{
    private string _productName = "AVAIL for Revit";

    public LoginViewModel()
    {
        Initialize();
    }

    private bool _isAvailInstalled;
    public bool IsAvailInstalled
    {
        get => _isAvailInstalled;
        set => Set(ref _isAvailInstalled, value);
    }

    private bool _isAvailVersionSupported;
    public bool IsAvailVersionSupported
    {
        get => _isAvailVersionSupported;
        set => Set(ref _isAvailVersionSupported, value);
    }

    public string ProductName
    {
        get => _productName;
        set => Set(ref _productName, value);
    }

    public ICommand LoginCommand { get; set; }

    public void Initialize()
    {
        ProductName = "AVAIL for Revit";

        // A null result leaves both flags at their previous values, which are false on a new
        // instance; version support is taken from IsSearchBarVisible on the returned info.
        var availDesktopInfo = AvailDesktop.GetAvailDesktopInfo("AVAIL");

        if (availDesktopInfo != null)
        {
            IsAvailInstalled = true;
            IsAvailVersionSupported = availDesktopInfo.IsSearchBarVisible();
        }
    }
}
