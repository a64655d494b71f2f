using System;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Modules
{
    /// <summary>
    /// Fabrication parts (.itm) from the desktop app: creates the placement event and places the
    /// parts that are dragged, double-clicked or downloaded into the host.
    /// </summary>
    [Module(ModuleName = "Avail.RevitPlugin.Fabrication")]
    public class FabricationModuleEntry : IModule
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        public const string FABRICATION_PART_EXTENSION = ".itm";

        public void Initialize()
        {
            Fabrication.Initialize();

            EventAggregator.GetEvent<ExternalDrag>().Subscribe(OnExternalContent);
            EventAggregator.GetEvent<ExternalDoubleClick>().Subscribe(OnExternalContent);
            EventAggregator.GetEvent<ExternalDownload>().Subscribe(OnExternalContent);
        }

        private void OnExternalContent(UpdateEventArgs args)
        {
            try
            {
                foreach (var file in ExternalContentMessage.GetFilepaths(args.Message))
                {
                    if (ExternalContentMessage.HasExtension(file, FABRICATION_PART_EXTENSION))
                    {
                        Fabrication.PlaceFabricationPart(args.UIApplication, file);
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
