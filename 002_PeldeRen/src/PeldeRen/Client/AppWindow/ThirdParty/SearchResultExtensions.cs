/*
 * Converts a search result into a DisplayRelatedItem, copying its title and URL, using the
 * provider's display name, and starting with a zero time shift.
 */
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    public static class SearchResultExtensions
    {
        public static DisplayRelatedItem ToDisplayRelatedItem(this SearchResult searchResult)
        {
            var item = new DisplayRelatedItem
            {
                Provider = searchResult.Provider.DisplayName,
                Shift = 0.0f,
                Title = searchResult.Title,
                Url = searchResult.Url
            };
            return item;
        }
    }
}
