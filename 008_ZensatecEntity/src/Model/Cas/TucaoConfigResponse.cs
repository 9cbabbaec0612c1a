/*
 * Plain data holder that carries a single server string for Tucao configuration.
 */
namespace Zensatec.Entity.Model.Cas
{
    public class TucaoConfigResponse
    {
        public string server { get; set; }
    }
}
