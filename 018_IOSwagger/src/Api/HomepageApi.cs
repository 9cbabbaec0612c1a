/*
 * Single wrapper that fetches the homepage data, forwarding the optional isUwp flag to CallAsync
 * as a query value.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class HomepageApi : ApiClient
    {
        public HomepageApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<HomepageResponseV2> HomepageGetHomepageAsync(bool? isUwp) =>
            CallAsync<HomepageResponseV2>(new { isUwp });
    }
}
