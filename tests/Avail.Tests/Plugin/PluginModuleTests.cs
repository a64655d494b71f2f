using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Autodesk.Revit.UI;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Newtonsoft.Json;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// Content dragged, double-clicked or downloaded in the desktop app arrives as a pipe message
    /// that the plug-in service publishes; the main module hands files that are not families or
    /// fabrication parts to the add-in handler for their extension.
    /// </summary>
    public class PluginModuleTests
    {
        private class RecordingHandler : IDragHandler, ILoadHandler
        {
            public List<string> Dragged { get; } = new List<string>();
            public List<string> Loaded { get; } = new List<string>();
            public string Publisher => "Tests";
            public bool CanDrag(string content) => true;
            public bool Drag(string content) { Dragged.Add(content); return true; }
            public bool Load(string file) { Loaded.Add(file); return true; }
        }

        [Fact]
        public void DesktopDragsAndDoubleClicksReachTheAddinHandlers()
        {
            var extension = "." + Guid.NewGuid().ToString("N").Substring(0, 6);
            var addinService = new AddinService();
            var handler = new RecordingHandler();
            addinService.Register((IDragHandler)handler, extension);
            addinService.Register((ILoadHandler)handler, extension);

            new PriravioModuleEntry(addinService).Initialize();

            var file = Path.Combine(Path.GetTempPath(), "content" + extension);
            var message = new Dictionary<string, string>
            {
                { "type", "drag" },
                { "Content", JsonConvert.SerializeObject(new List<PluginContentDTO> { new PluginContentDTO { Filepath = file } }) }
            };
            var application = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());

            EventAggregator.GetEvent<ExternalDrag>().Publish(new UpdateEventArgs { UIApplication = application, Message = message });
            Assert.Equal(new[] { file }, handler.Dragged);

            message["type"] = "doubleclick";
            EventAggregator.GetEvent<ExternalDoubleClick>().Publish(new UpdateEventArgs { UIApplication = application, Message = message });
            Assert.Equal(new[] { file }, handler.Loaded);
        }

        [Fact]
        public void DownloadedRpcReachesTheAddinsDownloadHandler()
        {
            // AddinService finds the add-ins in the AddinLocation folder its configuration names.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "addins"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenveLia.dll"), Path.Combine(folder, "addins", "RenveLia.dll"));
            var domain = ConfiguredDomain.WithAppSettings("download", folder, ("AddinLocation", Path.Combine(folder, "addins")));
            try
            {
                var file = Path.Combine(folder, "Maple Tree.rpc");
                Assert.Equal(new[] { file }, domain.CreateInstance<Download>().Run(file));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The main module with the add-ins of the domain's add-in folder, given a downloaded file
        /// as the desktop app sends it; returns what RenveLia recorded in its local library.
        /// </summary>
        public class Download : MarshalByRefObject
        {
            public string[] Run(string file)
            {
                new PriravioModuleEntry(new AddinService()).Initialize();
                var message = new Dictionary<string, string>
                {
                    { "type", "download" },
                    { "Content", JsonConvert.SerializeObject(new List<PluginContentDTO> { new PluginContentDTO { Filepath = file } }) }
                };
                EventAggregator.GetEvent<ExternalDownload>().Publish(new UpdateEventArgs { UIApplication = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()), Message = message });
                return RenveLia.AVUserAppClientUtility.LibraryPaths.ToArray();
            }
        }
    }
}
