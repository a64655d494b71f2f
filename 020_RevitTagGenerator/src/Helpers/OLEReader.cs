using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using OpenMcdf; // OpenMcdf is a cross-platform library.

namespace RevitTagGenerator.Helpers
{
    // Initial OLE Compound File reader implementation from http://stackoverflow.com/a/9617291

    /// <summary>
    /// Provides methods to read data from OLE Compound Files.
    /// </summary>
    /// <seealso cref="OpenMcdf"/>
    public static class OLEReader
    {
        /// <summary>
        /// Gets a text stream from an OLE Compound File as a XML document.
        /// </summary>
        /// <param name="filepath">The file path of the document that contains the OLE stream.</param>
        /// <param name="stream">The name of the OLE stream.</param>
        /// <param name="encoding">The encoding, default is UTF-8.</param>
        /// <returns>An <see cref="XmlDocument"/>.</returns>
        public static XmlDocument GetXMLDocument(string filepath, string stream, Encoding encoding = null)
        {
            XmlDocument document;

            try
            {
                // Failures from GetString arrive already wrapped, so the root cause sits deeper in
                // the InnerException chain.
                var text = GetString(filepath, stream, encoding);
                document = new XmlDocument();
                document.LoadXml(text);
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"Failed to get XML data from OLE metadata of the following file {filepath}. ERROR - ", e);
            }

            return document;
        }

        /// <summary>
        /// Gets a text stream from an OLE Compound File as a string.
        /// </summary>
        /// <param name="filepath">The file path of the document that contains the OLE stream.</param>
        /// <param name="stream">The name of the OLE stream.</param>
        /// <param name="encoding">The encoding, default is UTF-8.</param>
        /// <returns>A <see cref="string"/>.</returns>
        public static string GetString(string filepath, string stream, Encoding encoding = null)
        {
            // A null encoding means UTF-8 for every caller, including GetXMLDocument and GetData.
            encoding = encoding ?? Encoding.UTF8;

            string document;

            try
            {
                var raw = GetBytes(filepath, stream);
                document = encoding.GetString(raw);
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"Failed decode OLE byte data to {encoding.EncodingName}-encoded string from the file {filepath}. ERROR - ", e);
            }

            return document;
        }

        /// <summary>
        /// Gets raw data as bytes from an OLE Compound File.
        /// </summary>
        /// <param name="filepath">The file path of the document that contains the OLE stream.</param>
        /// <param name="stream">The name of the OLE stream.</param>
        /// <returns>A byte[].</returns>
        public static byte[] GetBytes(string filepath, string stream)
        {
            byte[] raw;

            RootStorage cf = null;
            try
            {
                // cf stays null if this constructor throws, which is why the finally uses the
                // null-conditional Close.
                cf = RootStorage.OpenRead(filepath);
                cf.TryOpenStream(stream, out var itemData);
                // This exception is caught below and rewrapped, so its message appears as the
                // InnerException.
                if (itemData == null)
                {
                    throw new InvalidDataException($"The stream \"{stream}\" does not exist in the file {filepath}.");
                }
                // The whole stream is copied into memory here. It must happen before Close, after
                // which the stream can't be read.
                using (itemData)
                using (var ms = new MemoryStream())
                {
                    itemData.CopyTo(ms);
                    raw = ms.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"Failed to get raw OLE byte data from the file {filepath}. ERROR - ", e);
            }
            finally
            {
                // Runs on success and failure, so the file is never left open by this method.
                cf?.Dispose();
            }

            return raw;
        }

        /// <summary>
        /// Gets an OLE stream of an XML serialized type.
        /// </summary>
        /// <typeparam name="TResult">The type of the data in the OLE stream.</typeparam>
        /// <param name="filepath">The file path of the document that contains the OLE stream.</param>
        /// <param name="stream">The name of the OLE stream.</param>
        /// <param name="encoding">The encoding, default is UTF-8.</param>
        /// <returns>A <see cref="TResult"/> or null if the data is not of that type.</returns>
        /// <remarks>
        /// The type must have a serializable constructor.
        /// </remarks>
        public static TResult GetData<TResult>(string filepath, string stream, Encoding encoding = null)
            where TResult : class
        {
            TResult data;

            try
            {
                var xml = GetString(filepath, stream, encoding);
                var serializer = new XmlSerializer(typeof(TResult));
                // The text is already decoded, so any encoding declaration inside the XML doesn't
                // change how it is read.
                using (var sr = new StringReader(xml))
                using (var xr = XmlReader.Create(sr))
                {
                    // 'as' gives null instead of throwing when the result isn't a TResult,
                    // matching the documented null return.
                    data = serializer.Deserialize(xr) as TResult;
                }
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"Failed to get OLE data of type {typeof(TResult).Name} data from the file {filepath}. ERROR - ", e);
            }

            return data;
        }
    }
}
