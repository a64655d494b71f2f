/*
 * Discovers add-ins in the folder named by the AddinLocation app setting and dispatches file
 * operations to the handlers they register. The constructor runs Init, which scans every DLL under
 * that folder and constructs each concrete IAddinInitializer with this service as its argument;
 * StartAddins later calls Initialize on each. The Register overloads store handlers keyed by a
 * normalized extension, and Drag, Load, CanLoad and DownloadFinished look up a file's extension in
 * those tables. Rejected registrations and failed assembly loads are kept apart and merged by
 * GetFailedAddins. One static lock guards the handler tables, another the failure lists.
 */
using AVAIL.Infrastructure.Interfaces;
using Common.Logging;
using Avail.Plugin;
using IDragHandler = Avail.Plugin.IDragHandler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Text.RegularExpressions;

namespace Hydrogen.Net.Services
{
    public class AddinService : IAddinRegisterService, IAddinService
    {
        /// <summary>
        /// Empty when the setting is absent or the directory does not exist; an empty path means no
        /// folder is scanned.
        /// </summary>
        private string mAddinPath;

        protected static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net");
        /// <summary>
        /// Static, so it is shared by every AddinService instance even though the tables it guards
        /// belong to one instance; calls on different instances also wait on each other.
        /// </summary>
        private static readonly object mRegisteredLocker = new object();
        /// <summary>
        /// Guards mFailedRegistrations and mFailedLoads, which are only touched under this lock
        /// after Init.
        /// </summary>
        private static readonly object mFailedLocker = new object();

        // All registered handlers
        private List<Tuple<ITagGenerator, String>> mRegisteredTagGenerators;
        /// <summary>
        /// Keys are extensions as produced by ValidateFileType (lowercase, leading dot); the first
        /// handler registered for a key keeps it.
        /// </summary>
        private Dictionary<string, IDragHandler> mRegisteredDragHandlers;
        private Dictionary<string, IDownloadHandler> mRegisteredDownloadHandlers;
        private Dictionary<string, ILoadHandler> mRegisteredLoadHandlers;

        // Collection of all Addins
        private List<Tuple<IAddinInitializer, X509Certificate>> mAllAddins;

        /// <summary>
        /// Each entry pairs an add-in whose Register call was rejected with the reason text.
        /// </summary>
        private List<Tuple<IAddin, string>> mFailedRegistrations;
        /// <summary>
        /// Each entry pairs the path of a DLL that threw while loading or constructing add-ins with
        /// the exception message.
        /// </summary>
        private List<Tuple<String, String>> mFailedLoads;

        public AVAIL.Infrastructure.Interfaces.IPluginService PluginService { get; set; }

        /// <summary>
        /// Public and called by the constructor; calling it again replaces every collection,
        /// dropping existing registrations before rescanning the folder.
        /// </summary>
        public void Init()
        {
            mAllAddins = new List<Tuple<IAddinInitializer, X509Certificate>>();

            mAddinPath = GetAddinsDirectory();
            LOG.Debug("Addin path: " + mAddinPath);

            mRegisteredTagGenerators = new List<Tuple<ITagGenerator, string>>();
            mFailedRegistrations = new List<Tuple<IAddin, string>>();
            mFailedLoads = new List<Tuple<String, String>>();

            // All collections exist before the scan because each add-in constructor receives this
            // service and may call Register, which needs these tables, during the loop.
            mRegisteredDragHandlers = new Dictionary<string, IDragHandler>();
            mRegisteredDownloadHandlers = new Dictionary<string, IDownloadHandler>();
            mRegisteredLoadHandlers = new Dictionary<string, ILoadHandler>();

            // Every add-in entry (IAddinInitializer) in the assemblies under the add-in folder is
            // created with this service to register with; StartAddins initializes them. An assembly
            // that fails to load is recorded in the failed loads. The signer is not read (no
            // certificate is kept).
            foreach (string file in mAddinPath.Length == 0 ? new string[0] : Directory.GetFiles(mAddinPath, "*.dll", SearchOption.AllDirectories))
            {
                try
                {
                    // Any exception in this block (GetTypes failing on an unloadable type, or no
                    // public constructor accepting this service) abandons the rest of this file's
                    // types. Initializers already added from the same file stay in mAllAddins.
                    foreach (Type type in Assembly.LoadFrom(file).GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IAddinInitializer).IsAssignableFrom(t)))
                    {
                        mAllAddins.Add(new Tuple<IAddinInitializer, X509Certificate>((IAddinInitializer)Activator.CreateInstance(type, this), null));
                    }
                }
                catch (Exception ex)
                {
                    LOG.Warn("Failed to load addin assembly " + file, ex);
                    mFailedLoads.Add(new Tuple<string, string>(file, ex.Message));
                }
            }
        }


        public AddinService()
        {
            this.Init();
        }

        ~AddinService()
        {
        }


        #region IAddinManager Implementation

        /// <summary>
        /// Runs in discovery order with no exception handling, so an Initialize that throws stops
        /// the remaining add-ins from starting and propagates to the caller.
        /// </summary>
        public void StartAddins()
        {
            foreach (Tuple<IAddinInitializer, X509Certificate> addinInfo in mAllAddins)
            {
                // Initialize Addins
                addinInfo.Item1.Initialize();
            }
        }

        #region Drag

        /// <summary>
        /// The extension comes from FileInfo, so "C:\docs\Report.PDF" becomes ".PDF", then ".pdf"
        /// for the lookup. A file without an extension fails validation and returns false. The
        /// handler runs while the registration lock is held, and invalid paths or handler
        /// exceptions are logged and give false.
        /// </summary>
        public bool Drag(String file)
        {
            bool operationSuccess = false;
            lock (mRegisteredLocker)
            {
                try
                {
                    FileInfo fInfo = new FileInfo(file);
                    string extension;
                    if (ValidateFileType(fInfo.Extension, out extension) && mRegisteredDragHandlers.TryGetValue(extension, out IDragHandler handler))
                    {
                        operationSuccess = handler.Drag(file);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            return operationSuccess;
        }

        #endregion Drag

        #region Load

        /// <summary>
        /// Same lookup as Drag against the load table; the result is the handler's own return
        /// value.
        /// </summary>
        public bool Load(String file)
        {
            bool operationSuccess = false;
            lock (mRegisteredLocker)
            {
                try
                {
                    FileInfo fInfo = new FileInfo(file);
                    string extension;
                    if (ValidateFileType(fInfo.Extension, out extension) && mRegisteredLoadHandlers.TryGetValue(extension, out ILoadHandler handler))
                    {
                        operationSuccess = handler.Load(file);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            return operationSuccess;
        }

        /// <summary>
        /// Only checks that a load handler exists for the extension; no handler is called.
        /// </summary>
        public bool CanLoad(String file)
        {
            bool operationSuccess = false;
            lock (mRegisteredLocker)
            {
                try
                {
                    FileInfo fInfo = new FileInfo(file);
                    string extension;
                    return ValidateFileType(fInfo.Extension, out extension) && mRegisteredLoadHandlers.TryGetValue(extension, out _);
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            return operationSuccess;
        }

        #endregion Load

        #region Download

        /// <summary>
        /// Returns true once the matching handler's OnDownloadComplete returns without throwing;
        /// false if no handler matches or an exception is logged.
        /// </summary>
        public bool DownloadFinished(IContent content, string downloadedFile)
        {
            bool operationSuccess = false;
            lock (mRegisteredLocker)
            {
                try
                {
                    FileInfo fInfo = new FileInfo(downloadedFile);
                    string extension;
                    if (ValidateFileType(fInfo.Extension, out extension) && mRegisteredDownloadHandlers.TryGetValue(extension, out IDownloadHandler handler))
                    {
                        handler.OnDownloadComplete(downloadedFile);
                        operationSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error(ex);
                }
            }
            return operationSuccess;
        }

        #endregion Download

        /// <summary>
        /// Builds a new list under the lock, with registration failures first (add-in type full
        /// name, reason) and then load failures (file path, message). The caller can enumerate the
        /// result without holding the lock.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetFailedAddins()
        {
            List<Tuple<string, string>> failedAddins = new List<Tuple<string, string>>();
            lock (mFailedLocker)
            {
                foreach (Tuple<IAddin, string> fPair in mFailedRegistrations)
                {
                    failedAddins.Add(new Tuple<string, string>(fPair.Item1.GetType().FullName, fPair.Item2));
                }
                foreach (Tuple<String, String> fPair in mFailedLoads)
                {
                    failedAddins.Add(fPair);
                }
            }

            return failedAddins;
        }




        #endregion IAddinManager Implementation

        #region IExtensionPointAdder Implementation

        /// <summary>
        /// Patterns are checked only for non-blank, parseable syntax; duplicates are kept in
        /// registration order.
        /// </summary>
        public void Register(ITagGenerator tagGenerator, string contentExpression)
        {
            if (ValidateRegularExpression(contentExpression))
            {
                lock (mRegisteredLocker)
                {
                    var tagGeneratorPair = new Tuple<ITagGenerator, String>(tagGenerator, contentExpression);
                    mRegisteredTagGenerators.Add(tagGeneratorPair);
                }
            }
            else
            {
                AddFailedAddin(tagGenerator, "Invalid content expression");
            }
        }

        /// <summary>
        /// A second handler for the same normalized extension ("PDF" and ".pdf" both map to ".pdf")
        /// is ignored and not recorded as a failure.
        /// </summary>
        public void Register(IDragHandler dragHandler, String fileType)
        {
            if (ValidateFileType(fileType, out string normalized))
            {
                lock (mRegisteredLocker)
                {
                    if (!mRegisteredDragHandlers.ContainsKey(normalized))
                    {
                        mRegisteredDragHandlers.Add(normalized, dragHandler);
                    }
                }
            }
            else
            {
                AddFailedAddin(dragHandler, "Invalid file type");
            }
        }

        public void Register(ILoadHandler handler, String fileType)
        {
            if (ValidateFileType(fileType, out string normalized))
            {
                lock (mRegisteredLocker)
                {
                    if (!mRegisteredLoadHandlers.ContainsKey(normalized))
                    {
                        mRegisteredLoadHandlers.Add(normalized, handler);
                    }
                }
            }
            else
            {
                AddFailedAddin(handler, "Invalid file type");
            }
        }

        public void Register(IDownloadHandler downloadHandler, string fileType)
        {
            if (ValidateFileType(fileType, out string normalized))
            {
                lock (mRegisteredLocker)
                {
                    if (!mRegisteredDownloadHandlers.ContainsKey(normalized))
                    {
                        mRegisteredDownloadHandlers.Add(normalized, downloadHandler);
                    }
                }
            }
            else
            {
                AddFailedAddin(downloadHandler, "Invalid file type");
            }
        }
        #endregion IExtensionPointAdder Implementation

        #region Misc

        /// <summary>
        /// Directory.Exists returns false for null or empty input, so a missing or blank setting
        /// also yields an empty result.
        /// </summary>
        private string GetAddinsDirectory()
        {
            string result = string.Empty;

            if (ConfigurationManager.AppSettings.AllKeys.Contains("AddinLocation"))
            {
                result = ConfigurationManager.AppSettings["AddinLocation"];
            }

            // Ensure directory exists:
            if (!Directory.Exists(result))
            {
                result = string.Empty;
            }
            return result;
        }

        private void AddFailedAddin(IAddin addin, string message)
        {
            lock (mFailedLocker)
            {
                var failedPair = new Tuple<IAddin, string>(addin, message);
                mFailedRegistrations.Add(failedPair);
            }
        }
        /// <summary>
        /// Matching against an empty input forces the pattern to be parsed; an invalid pattern such
        /// as "[a-" throws ArgumentException and returns false. Whitespace-only patterns are
        /// rejected before parsing.
        /// </summary>
        private bool ValidateRegularExpression(string regex)
        {
            if (string.IsNullOrWhiteSpace(regex))
            {
                return false;
            }

            try
            {
                Regex.IsMatch("", regex);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Lowercases the value and adds a leading dot if absent: "PDF" gives ".pdf" and ".Txt"
        /// gives ".txt". Null or whitespace returns false with normalized left equal to the input.
        /// Surrounding spaces are not trimmed, so " pdf" gives ". pdf".
        /// </summary>
        private bool ValidateFileType(string fileType, out string normalized)
        {
            normalized = fileType;
            if (string.IsNullOrWhiteSpace(fileType))
            {
                return false;
            }

            normalized = fileType.ToLowerInvariant();
            if (!normalized.StartsWith("."))
            {
                normalized = "." + normalized;
            }

            return true;
        }

        /// <summary>
        /// Thumbnail virtualizers cannot be registered; every call throws NotSupportedException.
        /// </summary>
        public void Register(IThumbnailVirtualizer handler, string fileType)
        {
            throw new NotSupportedException();
        }

        #endregion Misc
    }
}
