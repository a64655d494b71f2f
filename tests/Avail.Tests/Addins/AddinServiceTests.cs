using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ArchVision.Ghost.Net.Utility;
using Autodesk.Revit.UI;
using Hydrogen.Net.Services;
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
        public void UserAppNotifyConnectsToTheLibraryServiceForADownloadedRpc()
        {
            var library = new TcpListener(IPAddress.Loopback, 0);
            library.Start();
            try
            {
                // The add-in reads the library service's address from its own .config file.
                var address = "net.tcp://localhost:" + ((IPEndPoint)library.LocalEndpoint).Port + "/Service";
                File.WriteAllText(Path.Combine(mFolder, "addins", "ArchVision", "UserAppNotify.dll.config"),
                    $"<configuration><appSettings><add key=\"LibraryServiceAddress\" value=\"{address}\" /></appSettings></configuration>");
                var runner = StartAddins("UserAppNotify.dll");

                Assert.True(runner.DownloadFinished(mRpcFile));
                Assert.False(runner.DownloadFinished(Path.Combine(mFolder, "other.rfa")));

                // The handler connects to the library service on a pool thread. (Under Mono it stops
                // there: WindowsIdentity.User, which gives the record's SID, is not implemented.)
                var accept = library.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(60)));
                accept.Result.Close();
            }
            finally
            {
                library.Stop();
            }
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
            private AddinService mService;

            public void Start()
            {
                mService = new AddinService();
                Assert.Empty(mService.GetFailedAddins());
                mService.StartAddins();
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
