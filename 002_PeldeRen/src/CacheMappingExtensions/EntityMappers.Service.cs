/*
 * Maps match and related-item cache entities to and from their client models, and wraps the
 * related-item cache accessor with lookups keyed by a file's video name. Every object parameter is
 * cast when used, so passing another type throws InvalidCastException. Each file-keyed method
 * takes the name from FileInformation.ToVideoInformation, so entities written by ToRelatedEntity
 * are found and removed by FindRelatedItemsAsync and RemoveRelatedAsync under the same key.
 * ToRelatedItem yields null when no comment provider recognizes the URL, and FindRelatedItemsAsync
 * drops those entries.
 */
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Provider;
using Zensatec.Cache.Entity;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Torlatro.DmEngine;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using System.Collections.Generic;
using System.Linq;

namespace CacheMappingExtensions
{
    static partial class EntityMappers
    {
        public static MatchEntity ToMatchEntity(this object matchResult, object fileInfo)
        {
            if (matchResult == null)
            {
                // A null result is replaced by MatchResult.EmptyMatch so an entity is still built;
                // that placeholder's EpisodeId must still parse as an int below.
                matchResult = MatchResult.EmptyMatch;
            }
            MatchEntity entity = new MatchEntity();
            // A missing hash is stored as an empty string instead of null.
            entity.FileHash = ((FileInformation)fileInfo).Hash ?? string.Empty;
            entity.FileName = ((FileInformation)fileInfo).ToVideoInformation().FileName;
            // int.Parse throws FormatException for non-numeric ids; for example "123" becomes 123.
            entity.EID = int.Parse(((MatchResult)matchResult).EpisodeId);
            entity.ATitle = ((MatchResult)matchResult).AnimeTitle;
            entity.ETitle = ((MatchResult)matchResult).EpisodeTitle;
            entity.Shift = (double)((MatchResult)matchResult).Shift;
            entity.Type = ((MatchResult)matchResult).Type;
            return entity;
        }

        public static MatchResult ToMatchResult(this object matchEntity)
        {
            if (matchEntity == null)
                return null;
            MatchResult result = new MatchResult()
            {
                EpisodeId = ((MatchEntity)matchEntity).EID.ToString(),
                AnimeTitle = ((MatchEntity)matchEntity).ATitle,
                EpisodeTitle = ((MatchEntity)matchEntity).ETitle,
                Shift = (double)((MatchEntity)matchEntity).Shift,
                Type = ((MatchEntity)matchEntity).Type
            };
            return result;
        }

        public static RelatedEntity ToRelatedEntity(this object relatedItem, object fileInfo)
        {
            RelatedEntity entity = new RelatedEntity()
            {
                FileName = ((FileInformation)fileInfo).ToVideoInformation().FileName,
                Url = ((RelatedItem)relatedItem).Url,
                Shift = (double)((RelatedItem)relatedItem).Shift,
            };
            return entity;
        }

        public static async Task<List<RelatedItem>> FindRelatedItemsAsync(this object accessor, object fileInfo)
        {
            return (await (((IRelatedCacheAccessor)accessor).FindRelatedByFileName(((FileInformation)fileInfo).ToVideoInformation().FileName)))
                .Select(
                    re => re.ToRelatedItem()
                ).Where(
                    re => re != null
                ).ToList();
        }

        public static async Task RemoveRelatedAsync(this object accessor, object fileInfo)
        {
            await ((IRelatedCacheAccessor)accessor).RemoveAllRelatedByFileName(((FileInformation)fileInfo).ToVideoInformation().FileName);
        }

        public static RelatedItem ToRelatedItem(this object relatedEntity)
        {
            ICommentProvider provider = CommentProviderFactory.GetProviderFromUrl(((RelatedEntity)relatedEntity).Url);
            // Entries whose URL no provider handles become null and are filtered out by
            // FindRelatedItemsAsync.
            if (provider == null)
                return null;
            RelatedItem item = new RelatedItem()
            {
                Url = ((RelatedEntity)relatedEntity).Url,
                Shift = System.Convert.ToSingle(((RelatedEntity)relatedEntity).Shift),
                Provider = provider.DisplayName
            };
            return item;
        }
    }
}
