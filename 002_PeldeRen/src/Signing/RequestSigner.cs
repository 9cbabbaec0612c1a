/*
 * Signs a RequestBuilder in place. BuildSignedRequest adds three fixed query parameters, one of
 * them a millisecond timestamp. It then hashes the path, the sorted query, a secret and any form
 * body with MD5 and adds the hash as one more query parameter. The signature is added after
 * hashing, so it is not part of its own input. Calling the method twice on one builder throws on
 * the duplicate keys.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using RequestBuilding;

namespace Signing
{
    class RequestSigner
    {
        private string ComputeMd5Hex(string input)
        {
            var builder = new StringBuilder(32);
            var hash = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(input));
            for (int index = 0; index < hash.Length; index++)
            {
                builder.Append(hash[index].ToString(LookUpString(42156)));
            }
            return builder.ToString();
        }

        private long GetTimestamp()
        {
            // Milliseconds since the Unix epoch in UTC; one second past the epoch gives 1000.
            return (long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public RequestBuilder BuildSignedRequest(RequestBuilder request)
        {
            var secret = LookUpString(42162);
            request.AddQuery(LookUpString(42206), LookUpString(42216))
                .AddQuery(LookUpString(42224), LookUpString(42216))
                .AddQuery(LookUpString(38462), GetTimestamp().ToString());
            // Uses GetPath, so the prefix is left out of the signed text.
            var signSource = new StringBuilder(request.GetPath() + LookUpString(42248) + request.SerializeQuery());
            signSource.Append(secret);
            var form = request.SerializeForm();
            if (!string.IsNullOrEmpty(form))
            {
                signSource.Append(LookUpString(42254)).Append(form);
            }
            request.AddQuery(LookUpString(42260), ComputeMd5Hex(signSource.ToString()));
            return request;
        }

        internal static string LookUpString(int id)
        {
            return Resources2.StringResources.GetString(id);
        }
    }
}
