using System;
using System.IO;
using System.Linq;
using System.Threading;
using ArchVision.Ghost.Net.Utility;
using Autodesk.Revit.UI;
using Hydrogen.Net.Services;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Avail.Tests.Addins
{
    /// <summary>
    /// Runs AddinService in an application domain whose config names the add-in folder (AddinLocation),
    /// as the desktop's and the plug-in's App.config do. The folder holds a copy of one add-in assembly.
    /// </summary>
    public class AddinServiceTests : IDisposable
    {
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string mRpcFile;
        private readonly string mRpcId = Guid.NewGuid().ToString();
        private AppDomain mDomain;

        public AddinServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(mFolder, "addins", "ArchVision"));
            mRpcFile = Path.Combine(mFolder, "Maple Tree.rpc");
            File.WriteAllLines(mRpcFile, new[] { "id=" + mRpcId, "rpcId64=AV-112-233", "contentName=Maple Tree", "categoryName=Trees", "description=maple", "version=4" });
        }

        public void Dispose()
        {
            if (mDomain != null)
            {
                AppDomain.Unload(mDomain);
            }
            Directory.Delete(mFolder, true);
        }

        [Fact]
        public void UserAppNotifyHandlesADownloadedRpc()
        {
            // The add-in reads its log level from its own .config file.
            File.WriteAllText(Path.Combine(mFolder, "addins", "ArchVision", "UserAppNotify.dll.config"),
                "<configuration><appSettings><add key=\"LoggerLevel\" value=\"DEBUG\" /></appSettings></configuration>");
            var runner = StartAddins("UserAppNotify.dll");

            Assert.True(runner.DownloadFinished(mRpcFile));
            Assert.False(runner.DownloadFinished(Path.Combine(mFolder, "other.rfa")));

            // The handler reads the RPC and sends it to the local library service on a pool thread
            // (no such service runs here); its debug log shows it ran for the file.
            Assert.True(runner.WaitForLog("End download handler for path: " + mRpcFile));
            Assert.True(runner.WaitForLog("Start async download handler for path: " + mRpcFile));
        }

        [Fact]
        public void RenveLiaHandlesDownloadsAndStartsADragOfADownloadedRpc()
        {
            var runner = StartAddins("RenveLia.dll");

            Assert.True(runner.DownloadFinished(mRpcFile));
            Assert.Equal(new[] { mRpcFile }, runner.LibraryPaths);

            // The RPC is not yet in the selection table: the drag raises a resync from the library,
            // which the host runs when it is idle.
            Assert.True(runner.Drag(mRpcFile));
            runner.Idle();
            Assert.True(runner.InSelectionTable(mRpcFile));
            Assert.Equal(new[] { "Maple Tree", mRpcId, mRpcFile }, runner.DragDropData());
            Assert.False(runner.Drag(Path.Combine(mFolder, "missing.rpc")));
        }

        private Runner StartAddins(string addinAssembly)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, addinAssembly), Path.Combine(mFolder, "addins", "ArchVision", addinAssembly));
            mDomain = ConfiguredDomain.WithAppSettings("addins", mFolder, ("AddinLocation", Path.Combine(mFolder, "addins")));
            var runner = mDomain.CreateInstance<Runner>();
            runner.Start();
            return runner;
        }

        /// <summary>
        /// An AddinService inside the test's application domain.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            private readonly MemoryAppender mLog = new MemoryAppender();
            private AddinService mService;

            public void Start()
            {
                mService = new AddinService();
                Assert.Empty(mService.GetFailedAddins());
                mService.StartAddins();
                ((Hierarchy)LogManager.GetRepository()).Root.AddAppender(mLog);
            }

            public bool WaitForLog(string text)
            {
                return SpinWait.SpinUntil(() => mLog.GetEvents().Any(e => e.RenderedMessage.Contains(text)), TimeSpan.FromSeconds(60));
            }

            public bool DownloadFinished(string file) => mService.DownloadFinished(null, file);

            public bool Drag(string file) => mService.Drag(file);

            public string[] LibraryPaths => RenveLia.AVUserAppClientUtility.LibraryPaths.ToArray();

            public void Idle() => new UIControlledApplication(new Autodesk.Revit.ApplicationServices.Application()).RaiseIdling();

            public bool InSelectionTable(string file) => FamilyUtility.IsRpcPathInSelectionTable(file);

            public object[] DragDropData() => (object[])UIApplication.DragDropRequests.Single().Key;
        }
    }
}
