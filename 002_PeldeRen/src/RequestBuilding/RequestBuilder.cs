/*
 * Collects the parts of an HTTP request and serializes them to strings: a prefix and path, query
 * parameters, headers and form fields. Each Add call escapes its value and stores it in a sorted
 * dictionary, so serialization emits pairs in key order whatever the insertion order. Add calls
 * and SetUrlParts return the builder, so they can be chained. The mode is fixed at construction,
 * while prefix and path stay null until SetUrlParts is called.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RequestBuilding
{
    class RequestBuilder
    {
        private IDictionary<string, string> queryParams;
        private IDictionary<string, string> headers;
        private IDictionary<string, string> formParams;
        private string prefix;
        private Http.RequestMethod mode;
        private string path;

        public RequestBuilder(Http.RequestMethod mode)
        {
            queryParams = new SortedDictionary<string, string>();
            headers = new SortedDictionary<string, string>();
            formParams = new SortedDictionary<string, string>();
            this.mode = mode;
        }

        public RequestBuilder AddQuery(string key, object value)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, and a null value throws
            // when ToString is called on it. EscapeDataString also escapes reserved characters
            // such as '/'.
            queryParams.Add(key, Uri.EscapeDataString(value.ToString()));
            return this;
        }

        public RequestBuilder AddHeader(string key, object value)
        {
            // Headers use EscapeUriString, which leaves reserved characters as they are, unlike
            // query and form values.
            headers.Add(key, Uri.EscapeUriString(value.ToString()));
            return this;
        }

        public RequestBuilder AddForm(string key, object value)
        {
            formParams.Add(key, Uri.EscapeDataString(value.ToString()));
            return this;
        }

        /// <summary>
        /// Writes the first pair with no leading separator and puts the pair separator before each
        /// later pair; an empty map yields an empty string. For keys a and b the result is a, the
        /// key-value separator, a's value, the pair separator, b, the key-value separator, b's
        /// value.
        /// </summary>
        private string JoinParameters(IDictionary<string, string> parameters)
        {
            var enumerator = parameters.GetEnumerator();
            var builder = new StringBuilder();
            if (enumerator.MoveNext())
            {
                var pair = enumerator.Current;
                builder.Append(pair.Key).Append(LookUpString(18436)).Append(pair.Value);
                while (enumerator.MoveNext())
                {
                    pair = enumerator.Current;
                    builder.Append(LookUpString(42254)).Append(pair.Key).Append(LookUpString(18436)).Append(pair.Value);
                }
            }
            return builder.ToString();
        }

        public void ClearAll()
        {
            ClearQuery();
            ClearHeaders();
            ClearForm();
        }

        public void ClearQuery()
        {
            queryParams.Clear();
        }

        public void ClearHeaders()
        {
            headers.Clear();
        }

        public void ClearForm()
        {
            formParams.Clear();
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public string GetPath()
        {
            return path;
        }

        public string GetCombinedPath()
        {
            // String concatenation treats a null prefix or path as empty, so this does not throw
            // before SetUrlParts is called.
            return prefix + path;
        }

        public IDictionary<string, string> GetQueryParams()
        {
            return queryParams;
        }

        public string SerializeQuery()
        {
            return JoinParameters(queryParams);
        }

        public IDictionary<string, string> GetHeaders()
        {
            return headers;
        }

        public string SerializeHeaders()
        {
            return JoinParameters(headers);
        }

        public IDictionary<string, string> GetFormParams()
        {
            return formParams;
        }

        public string SerializeForm()
        {
            return JoinParameters(formParams);
        }

        public string BuildUrl()
        {
            // The query separator is appended even when there are no query parameters.
            return GetCombinedPath() + LookUpString(42248) + SerializeQuery();
        }

        public void Execute()
        {
            if (mode == Http.RequestMethod.Post)
            {
                string.Concat(new string[] { LookUpString(42272), BuildUrl(), LookUpString(42286), SerializeHeaders(), LookUpString(42310), SerializeForm() });
            }
        }

        public RequestBuilder SetUrlParts(string prefix, string path)
        {
            this.prefix = prefix;
            this.path = path;
            return this;
        }

        public Http.RequestMethod GetMode()
        {
            return mode;
        }

        internal static string LookUpString(int id)
        {
            return Resources2.StringResources.GetString(id);
        }
    }
}
