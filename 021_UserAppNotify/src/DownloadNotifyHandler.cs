/*
 * Reacts to a finished download by reading the file's metadata and sending it as one record to a
 * content service over a local net.tcp WCF channel. OnDownloadComplete returns at once and does
 * the work on a thread-pool task. The task builds a channel factory, opens a channel, turns the
 * path into a SimpleContent with CreateSimpleContent and calls InsertData. A file that fails
 * validation is skipped without a service call, and exceptions inside the task are logged rather
 * than passed to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading.Tasks;
using log4net;
using ArchVision.Elements.Mercury.Core;
using Avail.Plugin;
using Content;

namespace UserAppNotify
{
  class DownloadNotifyHandler : IDownloadHandler
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof(DownloadNotifyHandler));

    /// <summary>
    /// Read once and put in front of every log line from this class to tag the host process.
    /// </summary>
    private static readonly string processName = Process.GetCurrentProcess().ProcessName;

    public string Publisher => "ArchVision";

    public void OnDownloadComplete(string path)
    {
      Log.InfoFormat("[{0}] Start async download handler for path: {1}", processName, path);
      // The download callback returns straight away, and the outcome of the insert only reaches
      // the log.
      Task.Run(() =>
      {
        try
        {
          // Factory and channel are disposed on leaving the using blocks, including on the early
          // return; the contract extends IDisposable so the channel fits in a using.
          using (var factory = CreateChannelFactory())
          {
            using (var channel = factory.CreateChannel())
            {
              SimpleContent content = CreateSimpleContent(path);
              if (content == null)
              {
                return;
              }
              Log.DebugFormat("[{0}] Inserting data into AVCLS database: [id={1}, path={2}]", processName, content.Guid, path);
              // The list always holds one item here, and the returned count is ignored.
              channel.InsertData(new List<SimpleContent> { content });
            }
          }
        }
        catch (Exception e)
        {
          Log.ErrorFormat("[{0}] Failed to insert downloaded RPC into AVCLS database: {1}", processName, e.ToString());
          Log.Error(e.ToString() ?? "");
        }
        // Reached after a successful insert or a caught exception, but not after the invalid-file
        // return.
        Log.DebugFormat("[{0}] End download handler for path: {1}", processName, path);
      });
    }

    private string GetSID()
    {
      return WindowsIdentity.GetCurrent().User.ToString();
    }
    
    /// <summary>
    /// Long timeouts and Int32.MaxValue size limits let large or slow messages through, and port
    /// sharing lets the service share its TCP port with other net.tcp listeners.
    /// </summary>
    private ChannelFactory<IContentService> CreateChannelFactory()
    {
      var binding = new NetTcpBinding
      {
        SendTimeout = TimeSpan.FromMinutes(5),
        OpenTimeout = TimeSpan.FromMinutes(5),
        CloseTimeout = TimeSpan.FromMinutes(5),
        ReceiveTimeout = TimeSpan.FromMinutes(10),
        TransferMode = TransferMode.Buffered,
        PortSharingEnabled = true,
        MaxReceivedMessageSize = System.Int32.MaxValue,
        MaxBufferSize = System.Int32.MaxValue,
        MaxBufferPoolSize = System.Int32.MaxValue,
      };
      Log.DebugFormat("[{0}] Establishing local TCP connection with AVCLS...", processName);
      // The LibraryServiceAddress setting in this assembly's .config file names where the library
      // service listens.
      var endpoint = new EndpointAddress(ConfigurationManager
        .OpenExeConfiguration(Assembly.GetExecutingAssembly().Location)
        .AppSettings.Settings["LibraryServiceAddress"]?.Value);
      return new ChannelFactory<IContentService>(binding, endpoint);
    }

    /// <summary>
    /// Returns null when the file fails the RPC validity check; otherwise fills the record from the
    /// file's ids, name, category and description, plus the current user's SID and a UTC timestamp.
    /// </summary>
    private SimpleContent CreateSimpleContent(string path)
    {
      Log.DebugFormat("[{0}] Using Mercury to get metadata from RPC file: {1}", processName, path);
      RPC rpc = new RPC(path);
      if (rpc == null || rpc.isValid == false)
      {
        return null;
      }
      int version = RPCAccessor.GetVersion(path);

      return new SimpleContent
      {
        SID = GetSID(),
        Guid = rpc.id,
        RpcId = rpc.rpcId64,
        Version = version,
        Path = path,
        Title = rpc.contentName,
        Category = rpc.categoryName,
        Keywords = rpc.description,
        IsLicensed = true,
        Timestamp = DateTime.UtcNow,
        UpdateApi = true,
      };
    }
  }
}
