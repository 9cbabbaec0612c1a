/*
 * Runs one API call against a throwaway listener that gives every request the same reply and
 * status. It then reports the first request's line, body and headers along with the call's result.
 * The listener is disposed when CallAsync returns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IO.Swagger.Client;

namespace PeldeRen.Tests.Swagger
{
    /// <summary>A back end on 127.0.0.1 that answers with one reply and tells what it got first.</summary>
    internal static class Loopback
    {
        public const string Token = "jwt-1";

        public class Seen
        {
            public string Line;
            public string Authorization;
            public string UserAgent;
            public string Body;
        }

        public static async Task<(Seen seen, T result)> CallAsync<T>(Func<IO.Swagger.Client.Configuration, Task<T>> call, string reply, int status = 200)
        {
            using (var backEnd = new ClientLibrary.Loopback((request, body) => reply) { Status = status })
            {
                // The base path ends in api/, so client paths appear as /api/... in the request
                // line.
                var configuration = new GlobalConfiguration { BasePath = backEnd.Address + "api/", UserAgent = "Tests", JwtToken = Token };
                var result = await call(configuration);
                // The first recorded request is split at its first two spaces into method and
                // path; everything after them is taken as the body.
                var request = backEnd.Requests.First().Split(new[] { ' ' }, 3);
                var headers = backEnd.Headers.First();
                return (new Seen { Line = request[0] + " " + request[1], Authorization = headers["Authorization"], UserAgent = headers["User-Agent"], Body = request[2] }, result);
            }
        }
    }
}
