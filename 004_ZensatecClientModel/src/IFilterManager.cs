using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatro.DmEngine;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Applies the comment filter settings and the script conversion to loaded comments.
    /// </summary>
    public interface IFilterManager
    {
        /// <summary>
        /// Marks the settings changed, so loaded comments are processed again.
        /// </summary>
        void SetUpdateFlag();

        Task ApplyFilterAndSave(IEnumerable<VisualDmItem> visualDmItems);

        Task<List<DmItem>> ApplyFilterToDmItemList(List<DmItem> dmItems);
    }
}
