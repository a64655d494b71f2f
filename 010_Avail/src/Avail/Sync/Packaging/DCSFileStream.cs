/*
 * Reads and writes a file as a series of records, each a 4-byte length followed by that many bytes
 * of UTF-16 text produced by CryptoHelper with a fixed key. A caller first calls CreateFile to
 * write or OpenFile to read, which sets the underlying FileStream. It then calls WriteLine or
 * ReadLine and finally Dispose to close the file. The path given at construction decides FullName,
 * FileName and FilePath.
 */
using System;
using System.IO;
using System.Text;

namespace Avail.Sync.Packaging
{
    public class DCSFileStream : IDisposable
    {
        /// <summary>
        /// This must equal the size of an Int32, since the prefix comes from BitConverter.GetBytes
        /// and is read back with BitConverter.ToInt32.
        /// </summary>
        private static int REC_LENGTH_FIELD_WIDTH = 4;
        private static int DEFAULT_BUFFER_SIZE = 1000;
        private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
        private bool _encrypt = false;
        private FileStream _file = null;
        private bool _disposed = false;
        private string _fileName = null;

        private string _path = null;
        private string _fullName = null;
        
        public DCSFileStream(string fileName)
            :this(null, fileName)
        {}
        
        public DCSFileStream(string path, string fileName)
        {
            _path = path;
            _fileName = fileName;
            // Example: path "out" and fileName "a.dat" give FullName "out/a.dat" with the platform
            // separator. With a null path, fileName "in/a.dat" stays the FullName and FileName
            // becomes "a.dat".
            if (!String.IsNullOrEmpty(path))
            {
                _fullName = Path.Combine(path, _fileName);
            }
            else
            {
                _fullName = fileName;
                _fileName = Path.GetFileName(fileName);
            }
        }

        /// <summary>
        /// Passing false leaves MyFile alone, because that object may already have been finalized.
        /// </summary>
        ~DCSFileStream()
        {
            Dispose(false);
        }


        public bool Encrypt
        {
            get { return _encrypt; }
            set { _encrypt = value; }
        }

        private FileStream MyFile
        {
            get { return _file; }
            set { _file = value; }
        }

        private string FullName
        {
            get
            {
                return _fullName;
            }
        }
        public string FileName
        {
            get { return _fileName; }
        }

        public string FilePath
        {
            get { return _path; }
        }


        public void WriteLine(string data)
        {
            string encData = CryptoHelper.Encrypt(data, ENCRYPTION_KEY);
            // The prefix counts bytes, not characters: a 10-character encrypted string is stored
            // as 20 bytes with a prefix of 20.
            int byteCount = System.Text.Encoding.Unicode.GetByteCount(encData);
            byte[] bRecLen =
                BitConverter.GetBytes(Convert.ToInt32(byteCount));
            // BitConverter writes in the machine's byte order, and ReadLine decodes the prefix
            // with that same order.
            MyFile.Write(bRecLen, 0, REC_LENGTH_FIELD_WIDTH);
            MyFile.Write(System.Text.Encoding.Unicode.GetBytes(encData), 0, byteCount);
        }


        // gets the next record.
        public String ReadLine()
        {
            String data = null;
            byte[] bRecLen = new byte[REC_LENGTH_FIELD_WIDTH];
            // At the end of the file nothing is read, so the buffer stays zero, actualLen is 0 and
            // null is returned; callers can loop until null.
            if (MyFile.Position != MyFile.Length)
            {
                MyFile.Read(bRecLen, 0, REC_LENGTH_FIELD_WIDTH);
            }
            byte[] bData;
            int actualLen = BitConverter.ToInt32(bRecLen, 0);
            long remaining = MyFile.Length - MyFile.Position;
            // A length larger than the bytes left means a truncated record, so the position moves
            // to the end and this call and later ones return null.
            if (actualLen > remaining)
            {
                MyFile.Position = MyFile.Length;
            }
            else if (actualLen > 0)
            {
                bData = new byte[actualLen];
                MyFile.Read(bData, 0, actualLen);
                try
                {
                    data = CryptoHelper.Decrypt(System.Text.Encoding.Unicode.GetString(bData), ENCRYPTION_KEY);
                }
                catch (Exception ex)
                {
                    // A decryption failure is only printed, and null is returned, which the caller
                    // cannot tell apart from the end of the file.
                    Console.WriteLine(ex.Message);
                }
            }
            return data;

        }


        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Only an explicit Dispose call closes the file; the finalizer path just sets the
                // flag.
                if (disposing && MyFile != null)
                {
                    MyFile.Close();
                    MyFile.Dispose();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool OpenFile()
        {
            bool result = false;
            if (File.Exists(FullName))
            {
                MyFile = File.OpenRead(FullName);
                result = true;
            }
            return result;
        }

        public bool CreateFile()
        {
            // An empty FilePath means FullName is used as given, so no directory is created.
            if (!String.IsNullOrEmpty(FilePath) && !Directory.Exists(FilePath))
            {
                Directory.CreateDirectory(FilePath);
            }
            // The old file is deleted so that each create starts from an empty file.
            if (File.Exists(FullName))
            {
                File.Delete(FullName);
            }
            MyFile = File.Create(FullName, DEFAULT_BUFFER_SIZE, FileOptions.SequentialScan);
            return true;
        }

    }
}
