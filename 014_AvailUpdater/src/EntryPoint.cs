/*
 * Parses the command line and acts on the database version option. With the default "-1", it asks
 * the beacon service for an update. If a current installer is already on disk, it asks the user
 * whether to install it, can close a given process, and runs the installer. Otherwise it only
 * downloads the installer. With "0.0.0", it copies the embedded subscriptions config to the common
 * and per-user data locations where missing. Reaching the end exits with code 1 whatever happened.
 */
using CommandLine;
using System.Windows;

namespace Avail.Updater
{
    public class EntryPoint
    {
        [System.STAThread]
        public static void Main(string[] args)
        {
            var options = new Options();
            // If parsing fails, for example because a required beacon option is absent, no branch
            // runs and the process just exits.
            if (Parser.Default.ParseArguments(args, options))
            {
                switch (options.DbVersion)
                {
                    // "-1" is the option's default, so this path runs whenever -d is not given.
                    case "-1":
                        var processor = new UpdateProcessor();
                        bool found = processor.CheckForUpdates(
                            options.BeaconArchitecture, options.BeaconGuid, options.BeaconVersion);

                        // Installing needs an installer already on disk that is at least as new as
                        // the update; a found update without one is only downloaded here, so it
                        // can be installed on a later run.
                        if (found && processor.IsLocalUpdate)
                        {
                            // The format places the project name between the two labels, giving
                            // the "an update for" label, then the name, then the "has been found"
                            // label.
                            var caption = string.Format("{1} {0} {2}", 
                                processor.UpdateInfo.Project.Name, Updater.Properties.Resources.Label_an_update_for, 
                                Updater.Properties.Resources.Label_has_been_found);
                            var text = $"{processor.UpdateInfo.Project.Name} {Updater.Properties.Resources.Label_update}";
                            var result = MessageBox.Show(caption, text, MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                // -1 is the default meaning no process was named, so nothing is
                                // closed.
                                if (options.ProcessId != -1)
                                {
                                    try
                                    {
                                        // GetProcessById throws ArgumentException when no process
                                        // has that id; the catch lets the install go ahead anyway.
                                        using (var p = System.Diagnostics.Process.GetProcessById(options.ProcessId))
                                        {
                                            if (p != null)
                                            {
                                                p.Kill();
                                                // Waiting for exit ensures the named process has
                                                // ended before the installer starts.
                                                p.WaitForExit();
                                            }
                                        }
                                    }
                                    catch (System.ArgumentException)
                                    {
                                    }
                                }
                                processor.Install();
                            }
                        }
                        else if (found)
                        {
                            processor.Download();
                        }

                        break;

                    case "0.0.0":
                        // Installing subscriptions.config file
                        var commonConfigPath = AVAIL.Infrastructure.Utility.Environment.CommonDataAvail("subscriptions.config");
                        var userConfigPath = AVAIL.Infrastructure.Utility.Environment.AvailAppData("subscriptions.config");
                        // Existing config files are left as they are; only missing ones are
                        // written.
                        if (!System.IO.File.Exists(commonConfigPath))
                        {
                            System.IO.File.WriteAllText(commonConfigPath, DBResource.subscriptions);
                        }
                        if (!System.IO.File.Exists(userConfigPath))
                        {
                            System.IO.File.WriteAllText(userConfigPath, DBResource.subscriptions);
                        }
                        break;
                }
            }

            System.Environment.Exit(1);
        }
    }
}
