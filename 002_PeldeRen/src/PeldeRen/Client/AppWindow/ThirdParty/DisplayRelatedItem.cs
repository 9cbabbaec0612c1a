/*
 * Extends RelatedItem with a Title, filled from the search result's title.
 */
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    public class DisplayRelatedItem : RelatedItem
    {
        public string Title { get; set; }
    }
}
