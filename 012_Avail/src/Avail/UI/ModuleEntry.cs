using System.Windows;
using System.Windows.Controls;
using Avail.Plugin;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using Common.Logging;
using Avail.UI.Presenters;
using Microsoft.Extensions.DependencyInjection;
using Avail.UI.Helpers;

namespace Avail.UI;

/// <summary>
/// The module is identified by the name Avail.UI. Initialize only prepares user settings.
/// </summary>
[Module(ModuleName = "Avail.UI")]
public class ModuleEntry : IModule
{
    readonly IAddinRegisterService _addinService;

    public ModuleEntry(IAddinRegisterService addinService)
    {
        _addinService = addinService;        
    }
    public void Initialize()
    {
        // The views read the user settings, so they are loaded before the first view is shown.
        UserSettings.UserSettingsHelper.Init();
    }
}
