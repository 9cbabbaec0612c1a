/*
 * Resolves comment providers through CommentProviderFactory, passing it the names of global
 * provider settings flagged Disabled, and reads each provider's proxy flag from those same
 * settings. A URL counts as supported when lookup returns a provider.
 */
using PeldeRen.ClientLibrary.Provider;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Provider;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ThirdPartyProviders
{
    internal class ThirdPartyManager : IThirdPartyManager
    {
        public ReadOnlyCollection<ICommentProvider> GetAllProviders(bool fromGlobal = true)
        {
            // With fromGlobal false, or no configured list, an empty name sequence reaches the
            // factory.
            ProviderSetting[] providers = fromGlobal ? GlobalConfig.Provider.Config.Providers ?? new ProviderSetting[0] : new ProviderSetting[0];

            return CommentProviderFactory.GetAllProviders(providers.Where(p => p.Disabled).Select(p => p.Name));
        }

        public ICommentProvider GetProvider(string name, bool fromGlobal = true)
        {
            ProviderSetting[] providers = fromGlobal ? GlobalConfig.Provider.Config.Providers ?? new ProviderSetting[0] : new ProviderSetting[0];

            // The name argument is passed as a URL. IsUrlSupported treats a null return as
            // unsupported input.
            return CommentProviderFactory.GetProviderFromUrl(name, providers.Where(p => p.Disabled).Select(p => p.Name));
        }

        public async Task<System.Collections.Generic.List<SearchResult>> GetSubResults(SearchResult searchResult)
        {
            // Asks the result's own provider for its sub-results and copies them into a list.
            return (await searchResult.Provider.GetSubResults(searchResult)).ToList();
        }

        public bool IsUrlSupported(string url)
        {
            return GetProvider(url) != null;
        }

        public bool IsProviderUseProxy(ICommentProvider provider)
        {
            ProviderSetting[] providers = GlobalConfig.Provider.Config.Providers ?? new ProviderSetting[0];
            // The setting's Name is matched to the provider's DisplayName, ignoring case. The
            // first match wins, and no match yields false.
            var setting = providers.FirstOrDefault(p => p.Name.Equals(provider.DisplayName, System.StringComparison.InvariantCultureIgnoreCase));

            return setting?.UseProxy ?? false;
        }
    }
}
