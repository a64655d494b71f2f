/*
 * A lazily built single instance reads two remote directory settings from the application
 * configuration and hands out DCSFileStream objects for the transmit directory, the receive
 * directory or a bare file name. Create methods make the directory if needed, replace any existing
 * file and return a stream ready for writing. Open methods return a stream opened for reading, or
 * throw FileNotFoundException when the file is absent. The first read of Instance throws if either
 * setting is missing or empty.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Avail.Sync.Packaging
{
    //is a singleton; private constructure;
    public class DCSFileMgr
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode runs the private constructor at most
        /// once, on the first read of Instance, even under concurrent access; if that constructor
        /// throws, the exception is cached and rethrown on every later read.
        /// </summary>
        public static readonly Lazy<DCSFileMgr> _instance = new Lazy<DCSFileMgr>(() => new DCSFileMgr());
        private string _remoteTransmitDirectory = null;
        private string _remoteReceiveDirectory = null;
        
        private DCSFileMgr()
        {
            if (ConfigurationManager.AppSettings.AllKeys.Contains("TransmitDirectoryRemote"))
            {
               _remoteTransmitDirectory = ConfigurationManager.AppSettings["TransmitDirectoryRemote"];
            }

            if (ConfigurationManager.AppSettings.AllKeys.Contains("ReceiveDirectoryRemote"))
            {
                _remoteReceiveDirectory = ConfigurationManager.AppSettings["ReceiveDirectoryRemote"];
            }

            // A key that is present but holds an empty value fails here just like a key that is
            // absent.
            if (String.IsNullOrEmpty(_remoteTransmitDirectory) || String.IsNullOrEmpty(_remoteReceiveDirectory))
            {
                throw new Exception("Missing configuration variables for packaging.");
            }
        }

        public static DCSFileMgr Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        public string TransmitDirectoryRemote
        {
            get { return _remoteTransmitDirectory; }

        }

        public string ReceiveDirectoryRemote
        {
            get { return _remoteReceiveDirectory; }
        }

        public DCSFileStream OpenFile(
            string        fileName)
        {
            // Passing a null path makes DCSFileStream use fileName unchanged as the full path,
            // whether it is relative or absolute.
            return OpenFile(null, fileName);
        }
        
        public DCSFileStream CreateFile(
            string        fileName)
        {
            return CreateFile(null, fileName);
        }

        public DCSFileStream CreateTransmitFile(string fileName)
        {
            return CreateFile(Constants.TransmitDirectory, fileName);
        }

        public DCSFileStream CreateReceiveFile(string fileName)
        {
            return CreateFile(Constants.ReceiveDirectory, fileName);
        }

        private DCSFileStream CreateFile(
            string        path,
            string        fileName)
        {
            // The constructor only works out the path; CreateFile then opens the handle, so the
            // caller can write to the returned stream at once.
            DCSFileStream result = new DCSFileStream(path, fileName);
            result.CreateFile();
            return result;
        }


        /// <summary>
        /// Opens a file in the receive directory.
        /// </summary>
        /// 
        /// <param name="fileName"></param>
        /// 
        public DCSFileStream OpenReceiveFile(string fileName)
        {
            return OpenFile(Constants.ReceiveDirectory, fileName);
        }

        public DCSFileStream OpenTransmitFile(string fileName)
        {
            throw new NotImplementedException("unlikely we would ever want to read a file already transmitted.");
        }

        private DCSFileStream OpenFile(
            string        path,
            string        fileName)
        {
            // A file that does not exist is reported here, not by the first read.
            DCSFileStream result = new DCSFileStream(path, fileName);
            // OpenFile returns false instead of throwing, and the false result is turned into the
            // exception here.
            if (!result.OpenFile())
            {
                throw new FileNotFoundException("The file to read does not exist.", fileName);
            }
            return result;
        }

    }
}
