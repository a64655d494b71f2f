using System;
using System.Threading;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// The plug-in's pipe to the desktop has one name per Windows session, and a server keeps
    /// listening once started: a test that serves it runs alone, so no other test's client reaches
    /// its server.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class PluginPipeCollection
    {
        public const string Name = "Plug-in pipe";
    }

    /// <summary>
    /// The plug-in's classes on the host stand-in, in a domain of their own: RevitApp's static state
    /// starts fresh. (Reading a library file's saved-in release runs in ContentModeViewModel, whose
    /// lists are WPF views: it is not run here.)
    /// </summary>
    [Collection(PluginPipeCollection.Name)]
    public class HostStandInTests
    {
        [Fact]
        public void PluginPublishesThatItIsConnectedAfterTheHandshake()
        {
            // The desktop's end of the pipe, which answers the plug-in's handshake.
            new Avail.UI.Services.PluginService(null, null);
            var domain = ConfiguredDomain.Create("host-connection");
            try
            {
                Assert.True(domain.CreateInstance<Host>().ConnectToTheDesktop());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class Host : MarshalByRefObject
        {
            /// <summary>
            /// Starts the plug-in service as the plug-in's start-up does and raises Idling, as the
            /// host does, until the plug-in publishes that it is connected. No change is published in
            /// the first 10 seconds after the start.
            /// </summary>
            public bool ConnectToTheDesktop()
            {
                var application = new Autodesk.Revit.ApplicationServices.Application();
                var host = new UIControlledApplication(application);
                RevitApp.UIControlledApplication = host;
                var connected = new ManualResetEventSlim();
                EventAggregator.GetEvent<ConnectionChange>().Subscribe(isConnected =>
                {
                    if (isConnected) connected.Set();
                });
                var service = new PluginService(new PluginAnalyticsService());
                application.RaiseApplicationInitialized();
                new UIApplication(application).Activate(new Document(application));
                try
                {
                    var deadline = DateTime.Now.AddSeconds(30);
                    while (!connected.IsSet && DateTime.Now < deadline)
                    {
                        host.RaiseIdling();
                        connected.Wait(200);
                    }
                    return connected.IsSet;
                }
                finally
                {
                    service.StopClient();
                }
            }
        }
    }
}
