/*
 * Plain holder for an ip and a port, both kept as strings with no parsing or validation.
 */
namespace PeldeRen.Client.Pages.Live
{
    public class Server
    {
        private string ipValue;
        private string portValue;

        public string ip
        {
            get
            {
                return ipValue;
            }
            set
            {
                ipValue = value;
            }
        }

        /// <summary>
        /// Port is a string, so callers convert it to a number themselves.
        /// </summary>
        public string port
        {
            get
            {
                return portValue;
            }
            set
            {
                portValue = value;
            }
        }
    }
}
