// Plain stand-in for the product's web API server, for tests and local runs only.
// Request, response and the route table (HTTP method + path pattern).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    internal sealed class ApiRequest
    {
        private JToken _body;
        private bool _bodyParsed;
        private Dictionary<string, List<string>> _form;

        public string Method { get; set; }

        /// <summary>
        /// The route segment in front of the path ("v1", "v2.1"...), or null.
        /// </summary>
        public string Version { get; set; }

        public string[] Segments { get; set; }

        public Dictionary<string, List<string>> Query { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public byte[] BodyBytes { get; set; }

        public string ContentType { get; set; }

        public UserRecord User { get; set; }

        public string this[string name] => Values.TryGetValue(name, out var value) ? value : null;

        public JToken Body
        {
            get
            {
                if (!_bodyParsed)
                {
                    _bodyParsed = true;
                    if (BodyBytes != null && BodyBytes.Length > 0 && (ContentType == null || !ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase)))
                        _body = Json.Parse(Encoding.UTF8.GetString(BodyBytes));
                }

                return _body;
            }
        }

        public JObject BodyObject => Body as JObject;

        public JArray BodyArray => Body as JArray;

        /// <summary>
        /// A JSON string body (or null).
        /// </summary>
        public string BodyString => Body == null || Body.Type == JTokenType.Null ? null : Body.Type == JTokenType.String ? (string)Body : Body.ToString();

        public string QueryValue(string key)
        {
            return Query.TryGetValue(key, out var values) ? values.LastOrDefault() : null;
        }

        /// <summary>
        /// A value of an application/x-www-form-urlencoded body.
        /// </summary>
        public string FormValue(string key)
        {
            if (_form == null)
            {
                _form = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                AddPairs(_form, BodyBytes == null ? string.Empty : Encoding.UTF8.GetString(BodyBytes));
            }

            return _form.TryGetValue(key, out var values) ? values.LastOrDefault() : null;
        }

        public int QueryInt(string key, int defaultValue)
        {
            return int.TryParse(QueryValue(key), out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Splits "path?query" into unescaped path segments and query values; the leading version
        /// segment (v1, v1.1, v2.1, v2.2) is taken off the path.
        /// </summary>
        public void SetUrl(string rawUrl)
        {
            var queryStart = rawUrl.IndexOf('?');
            var path = queryStart < 0 ? rawUrl : rawUrl.Substring(0, queryStart);
            var query = queryStart < 0 ? string.Empty : rawUrl.Substring(queryStart + 1);

            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString)
                .ToList();

            if (segments.Count > 0 && IsVersion(segments[0]))
            {
                Version = segments[0];
                segments.RemoveAt(0);
            }

            Segments = segments.ToArray();
            AddPairs(Query, query);
        }

        /// <summary>
        /// Adds the unescaped "key=value" pairs of a query string or form body.
        /// </summary>
        private static void AddPairs(Dictionary<string, List<string>> into, string text)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
                var value = eq < 0 ? string.Empty : Unescape(pair.Substring(eq + 1));

                if (!into.TryGetValue(key, out var values))
                {
                    values = new List<string>();
                    into.Add(key, values);
                }

                values.Add(value);
            }
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static bool IsVersion(string segment)
        {
            return segment.Length > 1
                && (segment[0] == 'v' || segment[0] == 'V')
                && char.IsDigit(segment[1])
                && segment.Skip(1).All(c => char.IsDigit(c) || c == '.');
        }
    }

    internal sealed class ApiResponse
    {
        public const string JSON = "application/json; charset=utf-8";

        public int Status { get; set; }

        public string ContentType { get; set; }

        public byte[] Bytes { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public static ApiResponse Ok(JToken body)
        {
            return new ApiResponse { Status = 200, ContentType = JSON, Bytes = Encoding.UTF8.GetBytes(Json.Write(body)) };
        }

        public static ApiResponse NoContent()
        {
            return new ApiResponse { Status = 204 };
        }

        /// <summary>
        /// Error answers carry a JSON string, the form the clients read for 401 and 403.
        /// </summary>
        public static ApiResponse Error(HttpStatusCode status, string message)
        {
            return new ApiResponse { Status = (int)status, ContentType = JSON, Bytes = Encoding.UTF8.GetBytes(Json.Write(new JValue(message))) };
        }

        public static ApiResponse NotFound(string what)
        {
            return Error(HttpStatusCode.NotFound, what + " not found.");
        }

        public static ApiResponse BadRequest(string message)
        {
            return Error(HttpStatusCode.BadRequest, message);
        }

        public static ApiResponse Unauthorized(string message)
        {
            var response = Error(HttpStatusCode.Unauthorized, message);
            response.Headers["WWW-Authenticate"] = "Bearer";
            return response;
        }

        public static ApiResponse Redirect(string location)
        {
            var response = new ApiResponse { Status = 302 };
            response.Headers["Location"] = location;
            return response;
        }

        public static ApiResponse File(byte[] bytes, string contentType, string fileName)
        {
            var response = new ApiResponse { Status = 200, ContentType = contentType, Bytes = bytes };
            if (!string.IsNullOrEmpty(fileName))
                response.Headers["Content-Disposition"] = "attachment; filename=\"" + fileName.Replace("\"", string.Empty) + "\"";
            return response;
        }
    }

    internal sealed class Route
    {
        public string Method { get; set; }

        public string[] Pattern { get; set; }

        public bool Anonymous { get; set; }

        public Func<ApiRequest, ApiResponse> Handler { get; set; }

        public int LiteralCount => Pattern.Count(p => !IsParameter(p));

        public static bool IsParameter(string part)
        {
            return part.StartsWith("{") && part.EndsWith("}");
        }

        public bool Matches(string[] segments, Dictionary<string, string> values)
        {
            if (segments.Length != Pattern.Length)
                return false;

            for (var i = 0; i < Pattern.Length; i++)
            {
                if (IsParameter(Pattern[i]))
                    values[Pattern[i].Substring(1, Pattern[i].Length - 2)] = segments[i];
                else if (!string.Equals(Pattern[i], segments[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            return true;
        }
    }

    internal sealed class RouteTable
    {
        private readonly List<Route> _routes = new List<Route>();

        public void Map(string method, string pattern, Func<ApiRequest, ApiResponse> handler, bool anonymous = false)
        {
            _routes.Add(new Route
            {
                Method = method,
                Pattern = pattern.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries),
                Handler = handler,
                Anonymous = anonymous
            });
        }

        /// <summary>
        /// Among the routes whose pattern matches, the one with the most literal segments wins, so
        /// "channels/marketplace" is taken before "channels/{id}". pathMatched tells a wrong method
        /// (405) from an unknown path (404).
        /// </summary>
        public Route Find(ApiRequest request, out bool pathMatched)
        {
            pathMatched = false;
            Route best = null;
            Dictionary<string, string> bestValues = null;

            foreach (var route in _routes)
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (!route.Matches(request.Segments, values))
                    continue;

                pathMatched = true;
                if (!string.Equals(route.Method, request.Method, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (best == null || route.LiteralCount > best.LiteralCount)
                {
                    best = route;
                    bestValues = values;
                }
            }

            if (bestValues != null)
            {
                foreach (var kvp in bestValues)
                    request.Values[kvp.Key] = kvp.Value;
            }

            return best;
        }
    }
}
