using System.Net;

namespace IO.Swagger.Client
{
    /// <summary>
    /// The program-wide configuration (<see cref="Configuration.Default"/>), with its proxy.
    /// </summary>
    public class GlobalConfiguration : Configuration
    {
        public IWebProxy Proxy { get; set; }
    }
}
