/*
 * Declares the options for the command line parser: three required beacon query values, an
 * optional process id where -1 means none, and a database version whose default "-1" selects the
 * update path in the entry point.
 */
using CommandLine;
using CommandLine.Text;

namespace Avail.Updater
{
    public class Options
    {
        [Option('g', "beacon-guid", Required = true,
            HelpText = "Unique Id assigned by Avail.")]
        public string BeaconGuid { get; set; }

        [Option('v', "beacon-version", Required = true,
            HelpText = "Version of the application to query")]
        public string BeaconVersion { get; set; }

        [Option('a', "beacon-architecture", Required = true,
            HelpText = "Architecture of the application to query. Default is 64. Values can be 64 or 32", DefaultValue = "64")]
        public string BeaconArchitecture { get; set; }

        [Option('p', "pid", Required = false,
            DefaultValue = -1,
            HelpText = "Process Id of the application needing to be closed")]
        public int ProcessId { get; set; }

        [Option('d', "db-version", Required = false, DefaultValue = "-1",
            HelpText = "Database Version Currently Installed")]
        public string DbVersion { get; set; }

        /// <summary>
        /// Marked as the help option, this builds the usage text from the attributes and adds any
        /// parsing errors through the default handler.
        /// </summary>
        [HelpOption]
        public string GetUsage()
        {
            return HelpText.AutoBuild(this,
                  current => HelpText.DefaultParsingErrorsHandler(this, current));
        }
    }
}
