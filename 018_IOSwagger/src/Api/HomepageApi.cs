using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class HomepageApi
    {
        private readonly ApiClient apiClient;

        public HomepageApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Homepage", configuration);
        }

        public Task<HomepageResponseV2> HomepageGetHomepageAsync(bool? isUwp) =>
            apiClient.CallAsync<HomepageResponseV2>(new { isUwp });
    }
}
