/*
 * Plain data holder with four string settings: a server, a config URL, a barrage URL and a user
 * agent.
 */
namespace Zensatec.Entity.Model.Cas
{
    public class SbdmConfigResponse
    {
        public string server { get; set; }

        public string configUrl { get; set; }

        public string barrageUrl { get; set; }

        public string userAgent { get; set; }
    }
}
