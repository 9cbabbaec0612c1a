/*
 * Starts an HttpListener on a free loopback port and serves it from one background loop. The loop
 * records the method, path, query, body and headers of each request, then replies with whatever
 * the test's function returns. Dispose closes the listener, and that ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PeldeRen.Tests.ClientLibrary
{
    /// <summary>
    /// A listener on 127.0.0.1 that answers each request with what the test's function gives for
    /// "METHOD /path?query" and the request body (a string, bytes, or null for 404), with Status.
    /// </summary>
    public sealed class Loopback : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Address;
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<NameValueCollection> Headers = new ConcurrentQueue<NameValueCollection>();
        public int Status = 200;

        public Loopback(Func<string, string, object> answer)
        {
            // Binding a TcpListener to port 0 lets the system pick a free port. The probe is
            // stopped at once so the HttpListener prefix can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once the listener is closed, and the loop returns
                    // quietly instead of faulting the task.
                    try { context = await listener.GetContextAsync(); }
                    catch { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string request = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery;
                    // The headers and the request are queued before the test's function runs, so
                    // they are recorded even when the request is answered with a 404.
                    Headers.Enqueue(context.Request.Headers);
                    Requests.Enqueue(request + " " + body);
                    object reply;
                    // If the test's function throws, the request is answered as a 404 and the loop
                    // keeps serving.
                    try { reply = answer(request, body); }
                    catch { reply = null; }
                    context.Response.StatusCode = reply == null ? 404 : Status;
                    // A byte array is written as it is, and a string is encoded as UTF-8. Null, or
                    // any other type, writes an empty body.
                    var bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(reply as string ?? "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
