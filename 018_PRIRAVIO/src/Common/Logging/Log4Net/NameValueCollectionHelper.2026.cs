using System.Collections.Specialized;


namespace Common.Logging.Log4Net
{
    public static class NameValueCollectionHelper
    {
        /// <summary>
        /// Converts the a System.Collections.Specialized.NameValueCollection type list of properties into 
        /// a Common.Logging.Configuration.NameValueCollection
        /// </summary>
        /// <param name="properties"> the System.Collections.Specialized.NameValueCollection</param>
        /// <returns> Common.Logging.Configuration.NameValueCollection</returns>
        public static Common.Logging.Configuration.NameValueCollection ToCommonLoggingCollection(NameValueCollection properties)
        {
            var convertedProps = new Common.Logging.Configuration.NameValueCollection();
            // A null argument throws here. An empty collection yields an empty result.
            foreach (string propKey in properties.AllKeys)
            {
                // Get joins multiple values with commas, so "a" and "b" stored under one key
                // become the single value "a,b".
                convertedProps.Add(propKey, properties.Get (propKey));
            }
            return convertedProps;
        }
    }
}
