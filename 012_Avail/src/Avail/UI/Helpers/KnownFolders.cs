using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using AVAIL.UI.Core.Helpers;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Paths of the user's shell folders (Downloads, Documents, ...), as the shell reports them,
    /// so a moved folder is found where it is now.
    /// </summary>
    public static class KnownFolders
    {
        private static readonly Dictionary<KnownFolder, Guid> FOLDER_IDS = new Dictionary<KnownFolder, Guid>
        {
            { KnownFolder.Contacts, new Guid("56784854-C6CB-462B-8169-88E350ACB882") },
            { KnownFolder.Desktop, new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641") },
            { KnownFolder.Documents, new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7") },
            { KnownFolder.Downloads, new Guid("374DE290-123F-4565-9164-39C4925E467B") },
            { KnownFolder.Favorites, new Guid("1777F761-68AD-4D8A-87BD-30B759FA33DD") },
            { KnownFolder.Links, new Guid("BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968") },
            { KnownFolder.Music, new Guid("4BD8D571-6D19-48D3-BE97-422220080E43") },
            { KnownFolder.Pictures, new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB") },
            { KnownFolder.SavedGames, new Guid("4C5C32FF-BB9D-43B0-B5B4-2D72E54EAAA4") },
            { KnownFolder.SavedSearches, new Guid("7D1D3A04-DEBB-4115-95CF-2F29DA2920DA") },
            { KnownFolder.Videos, new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC") },
        };

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        private static extern string SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken);

        /// <summary>
        /// Where the shell cannot be asked, the folder of that name in the user profile is given.
        /// </summary>
        public static string GetPath(KnownFolder knownFolder)
        {
            try
            {
                return SHGetKnownFolderPath(FOLDER_IDS[knownFolder], 0, IntPtr.Zero);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is COMException)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), knownFolder.ToString());
            }
        }
    }
}
