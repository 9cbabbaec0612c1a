using Zensatec.Entity.ServiceEntity;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Turns a cached file record into the service's video record.
    /// </summary>
    public static class FileInformationExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VideoInformation ToVideoInformation(this FileInformation fileInfo)
        {
            // Each episode is rebuilt as a new Episode, so the result does not hold the cache's
            // episode objects. If Episodes is null, Select throws ArgumentNullException.
            return new Entity.ServiceEntity.VideoInformation
            {
                FileHash = fileInfo.FileHash,
                FileSize = fileInfo.FileSize,
                Episodes = fileInfo.Episodes.Select(e => new Episode
                {
                    Comments = e.Comments,
                    CommentsEpisodeTitle = e.CommentsEpisodeTitle,
                    EpisodeId = e.EpisodeId,
                    EpisodeTitle = e.EpisodeTitle
                }).ToList()
            };
        }
    }
}
