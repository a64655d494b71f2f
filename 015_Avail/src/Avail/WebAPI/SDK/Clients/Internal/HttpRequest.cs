/*
 * Describes one outgoing API call: a relative path, headers, query parameters, an optional payload
 * or form file, and a version route that each subclass fixes. Reading Uri joins the route, the
 * stored path and any query string, so callers set a bare path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Avail.WebAPI.SDK.Clients.Internal
{
    public class HttpRequest
    {
        internal const string V1_ROUTE = "v1";
        internal const string V1_1_ROUTE = "v1.1";
        internal const string V2_1_ROUTE = "v2.1";
        internal const string V2_2_ROUTE = "v2.2";
        private string _uri = string.Empty;
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> QueryParameters { get; set; } = new Dictionary<string, string>();
        public virtual string Version { get; } = V1_ROUTE;
        public bool ValidateToken { get; set; } = true;

        public string Uri
        {
            get
            {
                // With no query parameters the result is only the route and the path. For example,
                // version v1 and path searches/7 give v1/searches/7.
                if (!QueryParameters.Any())
                    return $"{Version}/{_uri}";

                // An empty parsed collection is used because its ToString URL-encodes the pairs
                // and joins them with &. For example, {q: "a b"} gives q=a+b.
                var collection = HttpUtility.ParseQueryString(string.Empty);
                foreach (var kvp in QueryParameters)
                {
                    collection.Add(kvp.Key, kvp.Value);
                }

                return $"{Version}/{_uri}?{collection}";
            }
            set => _uri = value;
        }

        public object Payload { get; set; }

        public string FormFile { get; set; }
    }

    public class V1HttpRequest : HttpRequest
    {
        public override string Version => V1_ROUTE;
    }

    public class V11HttpRequest : HttpRequest
    {
        public override string Version => V1_1_ROUTE;
    }

    public class V2HttpRequest : HttpRequest
    {
        public override string Version => V2_1_ROUTE;
    }

    public class V22HttpRequest : HttpRequest
    {
        public override string Version => V2_2_ROUTE;
    }

    public class FormsHttpRequest : HttpRequest
    {
        public override string Version => V2_1_ROUTE;

        /// <summary>
        /// This hides the base Payload instead of overriding it, so code that holds the object as
        /// an HttpRequest reads the base property, not this dictionary.
        /// </summary>
        public new Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();
    }
}
