using System;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Modules;
using Common.Logging;

namespace Avail.RevitPlugin.UI
{
    /// <summary>
    /// The plug-in's main module: starts the add-ins, then handles content dragged, double-clicked
    /// or downloaded in the desktop app, which arrives through the plug-in service's events.
    /// Families (.rfa) are loaded and placed; other files go to the add-in handlers registered for
    /// their extension (fabrication parts are the fabrication module's).
    /// </summary>
    [Module(ModuleName = "Avail.RevitPlugin")]
    public class PriravioModuleEntry : IModule
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public const string FAMILY_EXTENSION = ".rfa";

        private readonly IAddinService _addinService;

        public PriravioModuleEntry(IAddinService addinService)
        {
            _addinService = addinService;
        }

        public void Initialize()
        {
            // The add-ins found in the add-in folder register their handlers per file extension.
            _addinService.StartAddins();
            FamilyLoader.Initialize();

            EventAggregator.GetEvent<ExternalDrag>().Subscribe(args => OnExternalContent(args, _addinService.Drag));
            EventAggregator.GetEvent<ExternalDoubleClick>().Subscribe(args => OnExternalContent(args, _addinService.Load));
            EventAggregator.GetEvent<ExternalDownload>().Subscribe(args => OnExternalContent(args, file => _addinService.DownloadFinished(null, file)));
        }

        private void OnExternalContent(UpdateEventArgs args, Func<string, bool> handle)
        {
            try
            {
                foreach (var file in ExternalContentMessage.GetFilepaths(args.Message))
                {
                    if (ExternalContentMessage.HasExtension(file, FAMILY_EXTENSION))
                    {
                        FamilyLoader.PlaceFamily(args.UIApplication, file);
                    }
                    else if (!ExternalContentMessage.HasExtension(file, FabricationModuleEntry.FABRICATION_PART_EXTENSION))
                    {
                        if (!handle(file))
                        {
                            LOG.Warn($"No handler for '{file}'");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
