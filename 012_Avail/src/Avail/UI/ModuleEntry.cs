using System.Windows;
using System.Windows.Controls;
using Avail.Plugin;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Services;
using Newtonsoft.Json;
using Common.Logging;
using Avail.UI.Presenters;
using AVAIL.Analytics;
using Avail.UI.AppCode;
using AVAIL.Infrastructure.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Avail.UI.Helpers;

namespace Avail.UI;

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
    }
}
