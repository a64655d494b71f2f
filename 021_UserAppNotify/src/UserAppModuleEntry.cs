/*
 * Add-in entry point that the host constructs with a registration service and then initializes.
 * Initialize configures log4net in code first and then registers one shared DownloadNotifyHandler
 * for the .rpc extension in both lower and upper case.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using System.Configuration;
using Avail.Plugin;

namespace UserAppNotify
{
  public class UserAppModuleEntry : IAddinInitializer
  {
    private readonly IAddinRegisterService _addinService;

    public UserAppModuleEntry(IAddinRegisterService service)
    {
      _addinService = service;
    }

    public string Publisher => "ArchVision";

    public void Initialize()
    {
      // Logging is set up before the handler is created, so the handler's messages are captured.
      SetupLogging();
      var downloadHandler = new DownloadNotifyHandler();
      _addinService.Register(downloadHandler, ".rpc");
      _addinService.Register(downloadHandler, ".RPC");
    }

    /// <summary>
    /// Sets up logging for this process.
    /// Logging will be set to the following:
    ///   1. [default path] %LocalAppData%\ArchVision\AvApp\log_avail_addin.txt
    ///   2. [default level] INFO (can be configured with the LoggerLevel setting in this assembly's .config file)
    /// </summary>
    private void SetupLogging()
    {
      string logPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "ArchVision/AvApp/log_avail_addin.txt");

      var layout = new PatternLayout();
      layout.ConversionPattern = "%d [%thread] %-5level %logger - %message%newline";
      layout.ActivateOptions();

      var appender = new FileAppender();
      appender.Name = "Logger";
      appender.File = logPath;
      appender.AppendToFile = true;
      appender.Layout = layout;
      // MinimalLock opens the file only while writing, so several processes loading this add-in
      // can append to the same log.
      appender.LockingModel = new FileAppender.MinimalLock();
      appender.ActivateOptions();

      var hierarchy = (Hierarchy)LogManager.GetRepository();
      // Attached to the root logger, so every class's logger, including the download handler's,
      // writes to this file.
      hierarchy.Root.AddAppender(appender);

      // Get level
      string levelStr = ConfigurationManager
        .OpenExeConfiguration(Assembly.GetExecutingAssembly().Location)
        .AppSettings.Settings["LoggerLevel"]?.Value ?? "INFO";
      // An unknown level name maps to null and falls back to Info; for example LoggerLevel=DEBUG
      // also lets the handler's DebugFormat lines through.
      Level level = hierarchy.LevelMap[levelStr] ?? Level.Info;
      hierarchy.Threshold = level;
      hierarchy.Root.Level = level;
      hierarchy.Configured = true;
    }
  }
}
