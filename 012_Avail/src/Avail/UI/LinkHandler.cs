/*
 * Lets one process of the application pass a link to another over a named local IPC channel using
 * .NET Remoting. The receiving process calls Register once to publish LinkHandler as a server
 * object. A sending process calls GetHandler to get a proxy and calls HandleLink on it, which
 * stores the link through LinkNavigationService. Both static methods log failures and return false
 * or null instead of throwing.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using Common.Logging;
using Hydrogen.Net.Services;

namespace Avail.UI;

public class LinkHandler : MarshalByRefObject, ILinkHandler
{
    private const string IPC_CHANNEL_NAME = "AvailDesktopApplication";

    private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

    public static bool Register()
    {
        try
        {
            IDictionary properties = new Hashtable();
            // GetHandler builds its URL from the same name, so both sides must use this constant.
            properties["portName"] = IPC_CHANNEL_NAME;
            using (var identity = WindowsIdentity.GetCurrent())
            {
                // Restricts connections to the current Windows account.
                properties["authorizedGroup"] = identity.Name;
            }
            var formatterProvider = new BinaryServerFormatterSinkProvider
            {
                TypeFilterLevel = TypeFilterLevel.Low
            };
            ChannelServices.RegisterChannel(new IpcServerChannel(properties, formatterProvider), true);
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(LinkHandler), "LinkHandler", WellKnownObjectMode.SingleCall);
            return true;
        }
        catch (Exception ex)
        {
            LOG.Error("Couldn't register IPC channel. ERROR ", ex);
        }
        return false;
    }

    public static ILinkHandler GetHandler()
    {
        try
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), true);
            var remoteObjectUrl = string.Format("ipc://{0}/LinkHandler", IPC_CHANNEL_NAME);

            var handler = (ILinkHandler)RemotingServices.Connect(
                typeof(ILinkHandler), remoteObjectUrl);

            // Calling a member makes a remote round trip, so an unreachable server fails here,
            // inside the try.
            TextWriter.Null.WriteLine(handler.ToString());

            return handler;
        }
        catch (Exception ex)
        {
            LOG.Error("Couldn't get remote LinkHandler object. ERROR ", ex);
        }
        return null;
    }

    public void HandleLink(string link)
    {
        LinkNavigationService.Store(link);
    }
}
