using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IO.Swagger.Client;

namespace PeldeRen.Tests.Swagger
{
    /// <summary>A back end on 127.0.0.1 that answers one request and tells what it got.</summary>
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
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                var serve = ServeOneAsync(listener, reply, status);
                var configuration = new GlobalConfiguration { BasePath = $"http://127.0.0.1:{port}/api/", UserAgent = "Tests", JwtToken = Token };
                var result = await call(configuration);
                return (await serve, result);
            }
            finally
            {
                listener.Close();
            }
        }

        private static async Task<Seen> ServeOneAsync(HttpListener listener, string reply, int status)
        {
            var context = await listener.GetContextAsync();
            var seen = new Seen
            {
                Line = context.Request.HttpMethod + " " + context.Request.RawUrl,
                Authorization = context.Request.Headers["Authorization"],
                UserAgent = context.Request.UserAgent,
                Body = new StreamReader(context.Request.InputStream).ReadToEnd()
            };
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return seen;
        }
    }
}
