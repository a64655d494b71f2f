using System;
using System.Collections.Generic;
using Avail.Stream.Infrastructure.Configuration;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Simple factory for creating NTFSFileSystemWatcherAgents
    /// </summary>
    internal static class NTFSAgentFactory
    {
        public static List<NTFileSystemWatcherAgent> CreateAgents()
        {
            List<NTFileSystemWatcherAgent> items = new List<NTFileSystemWatcherAgent>();
            // Every custom property keyed exactly NTFSDRIVE adds one agent; the match is
            // case-sensitive, and a repeated drive value produces a second agent.
            foreach (PropertyElement item in StreamConfigurationSectionHandler.Instance.CustomProperties.ToList())
            {
                if (item.Key == "NTFSDRIVE")
                {
                    string driver = item.Value;
                    items.Add(CreateAgent(driver));
                }
            }
            
            return items;
        }

        public static NTFileSystemWatcherAgent CreateAgent(string drive)
        {
            // Version selects the journal operator: 6.0 and 6.1 use the Windows 7 one, 6.2 and
            // above or 10 use the Windows 8 one, anything else throws.
            var version = Environment.OSVersion.Version;

            var major = version.Major;
            var minor = version.Minor;

            // set up the directory map cache
            DirectoryMapCache map = new DirectoryMapCache(drive);
            
            // Windows 7 is version 6.01
            if (major == 6 && minor < 2)
            {
                // setup the USN journal reader for windows7
                USNJournalOperatorWin7 journal = new USNJournalOperatorWin7(drive);
                
                // create the change log reader
                NTFSChangeLogReader reader = new NTFSChangeLogReader(map, journal);
                
                // create the scanner
                NTFSScanner scanner = new NTFSScanner(map, journal);
                
                // Reader and scanner share one map and journal, so scan results and journal
                // changes update the same cache.
                return new NTFileSystemWatcherAgent(map, reader, scanner, drive);
            }
            //Windows 8+ and Window Server 2012+ are version 6.02
            else if ((major == 6 && minor >= 2) //Windows 8
                ||
                    (major == 10)) //Windows 10 is 10.00
            {
                // setup the USN journal reader for windows8
                USNJournalOperatorWin8 journal = new USNJournalOperatorWin8(drive);
                // create the change log reader
                NTFSChangeLogReader reader = new NTFSChangeLogReader(map, journal);
                // create the scanner
                NTFSScanner scanner = new NTFSScanner(map, journal);

                return new NTFileSystemWatcherAgent(map, reader, scanner, drive);
            }
            else
                throw new Exception("Unsupported Operating System");
        }
    }
}//end namespace
