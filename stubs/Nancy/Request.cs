// Stand-in for Nancy's Request, RequestHeaders and Url: what a route reads from the HTTP request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Nancy
{
    public class Request
    {
        private readonly DynamicDictionary query = new DynamicDictionary();
        private readonly DynamicDictionary form = new DynamicDictionary();

        public Request(string method, Uri url, Stream body, IDictionary<string, IEnumerable<string>> headers, string userHostAddress)
        {
            Method = method;
            Url = new Url(url);
            Body = body;
            Headers = new RequestHeaders(headers);
            UserHostAddress = userHostAddress;
            AddValues(query, url.Query);
            // Only url-encoded bodies fill Form; Nancy also parses multipart/form-data into Form
            // and Files, and this stub has no Files.
            if (Headers["Content-Type"].Any(type => type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)))
            {
                var reader = new StreamReader(body, Encoding.UTF8);
                AddValues(form, reader.ReadToEnd());
                body.Position = 0;
            }
            foreach (var pair in Headers["Cookie"].SelectMany(header => header.Split(';')))
            {
                var separator = pair.IndexOf('=');
                if (separator > 0)
                {
                    Cookies[pair.Substring(0, separator).Trim()] = HttpUtility.UrlDecode(pair.Substring(separator + 1).Trim());
                }
            }
        }

        public string Method { get; }

        public Url Url { get; }

        /// <summary>The decoded path of the request.</summary>
        public string Path => Url.Path;

        public dynamic Query => query;

        public dynamic Form => form;

        internal DynamicDictionary QueryValues => query;

        public RequestHeaders Headers { get; }

        public Stream Body { get; }

        public IDictionary<string, string> Cookies { get; } = new Dictionary<string, string>();

        public string UserHostAddress { get; }

        private static void AddValues(DynamicDictionary dictionary, string text)
        {
            var values = HttpUtility.ParseQueryString(text);
            foreach (var key in values.AllKeys.Where(key => key != null))
            {
                dictionary.Add(key, values[key]);
            }
        }
    }

    /// <summary>
    /// Offers only the indexer and Authorization; Nancy's RequestHeaders also has typed members
    /// such as Accept, ContentType and UserAgent.
    /// </summary>
    public class RequestHeaders
    {
        private readonly IDictionary<string, IEnumerable<string>> headers;

        public RequestHeaders(IDictionary<string, IEnumerable<string>> headers)
        {
            this.headers = new Dictionary<string, IEnumerable<string>>(headers, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The values of a header; empty when the request has none.</summary>
        public IEnumerable<string> this[string name] => headers.TryGetValue(name, out var values) ? values : Enumerable.Empty<string>();

        public string Authorization => this["Authorization"].FirstOrDefault() ?? string.Empty;
    }

    /// <summary>
    /// Only Path and Query are exposed; Nancy's Url also has Scheme, HostName, Port and BasePath.
    /// </summary>
    public class Url
    {
        private readonly Uri uri;

        public Url(Uri uri)
        {
            this.uri = uri;
        }

        internal Uri Uri => uri;

        public string Path => Uri.UnescapeDataString(uri.AbsolutePath);

        public string Query => uri.Query;

        public override string ToString()
        {
            return uri.ToString();
        }
    }
}
