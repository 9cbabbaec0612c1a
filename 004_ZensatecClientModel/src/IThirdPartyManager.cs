using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Zensatec.Provider;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The comment sources of other sites, as the provider settings allow them.
    /// </summary>
    public interface IThirdPartyManager
    {
        ReadOnlyCollection<ICommentProvider> GetAllProviders(bool fromGlobal = true);

        /// <summary>
        /// Finds the source by name or by a page address; null when none takes it.
        /// </summary>
        ICommentProvider GetProvider(string name, bool fromGlobal = true);

        Task<List<SearchResult>> GetSubResults(SearchResult searchResult);

        bool IsProviderUseProxy(ICommentProvider provider);
    }
}
