// Stand-in for Nancy.Hosting.Self: NancyHost over HttpListener, with its HostConfiguration.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Nancy.Hosting.Self
{
    /// <summary>
    /// Holds only RewriteLocalhost and UrlReservations; Nancy's HostConfiguration also has settings
    /// such as AllowChunkedEncoding and UnhandledExceptionCallback, which this stub lacks.
    /// </summary>
    public class HostConfiguration
    {
        /// <summary>Listen on every interface for a localhost address, so other machines reach the host.</summary>
        public bool RewriteLocalhost { get; set; } = true;

        public UrlReservations UrlReservations { get; set; } = new UrlReservations();
    }

    public class UrlReservations
    {
        /// <summary>When Windows refuses the address, add its URL reservation (elevated) and retry.</summary>
        public bool CreateAutomatically { get; set; }
    }

    public class NancyHost : IDisposable
    {
        private readonly HostConfiguration configuration;
        private readonly string[] prefixes;
        private readonly NancyEngine engine = new NancyEngine();
        private HttpListener listener;

        /// <summary>
        /// The constructor takes no bootstrapper here, unlike the NancyHost constructors that
        /// accept an INancyBootstrapper; requests go to the NancyEngine created with the host.
        /// </summary>
        public NancyHost(HostConfiguration configuration, params Uri[] baseUris)
        {
            this.configuration = configuration;
            prefixes = baseUris.Select(uri => configuration.RewriteLocalhost && uri.Host == "localhost"
                    ? uri.Scheme + "://+:" + uri.Port + uri.AbsolutePath
                    : uri.GetLeftPart(UriPartial.Path))
                .Select(prefix => prefix.EndsWith("/") ? prefix : prefix + "/")
                .ToArray();
        }

        public void Start()
        {
            engine.Initialise();
            listener = CreateListener();
            try
            {
                listener.Start();
            }
            catch (HttpListenerException)
            {
                if (!configuration.UrlReservations.CreateAutomatically || !AddUrlReservations())
                {
                    throw;
                }
                listener = CreateListener();
                listener.Start();
            }
            Task.Run(() => ListenAsync(listener));
        }

        public void Stop()
        {
            var current = listener;
            listener = null;
            current?.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private HttpListener CreateListener()
        {
            var created = new HttpListener();
            foreach (var prefix in prefixes)
            {
                created.Prefixes.Add(prefix);
            }
            return created;
        }

        private async Task ListenAsync(HttpListener current)
        {
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException || exception is InvalidOperationException)
                {
                    // Stop closed the listener.
                    return;
                }
                _ = Task.Run(() => engine.HandleAsync(context));
            }
        }

        /// <summary>Runs netsh elevated for each address; false when not on Windows or refused.</summary>
        private bool AddUrlReservations()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            // The reservation is made for the current user; Nancy's UrlReservations instead has a
            // User property, which it uses for the reservation and which defaults to the Everyone
            // group.
            var user = Environment.UserDomainName + "\\" + Environment.UserName;
            foreach (var prefix in prefixes)
            {
                try
                {
                    var startInfo = new ProcessStartInfo("netsh", "http add urlacl url=" + prefix + " user=\"" + user + "\"")
                    {
                        Verb = "runas",
                        UseShellExecute = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    using (var process = Process.Start(startInfo))
                    {
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            return false;
                        }
                    }
                }
                catch (Win32Exception)
                {
                    // The user declined the elevation prompt.
                    return false;
                }
            }
            return true;
        }
    }
}
