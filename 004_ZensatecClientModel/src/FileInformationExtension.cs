/*
 * Maps a FileInformation onto the VideoInformation shape, copying hash, size and length directly.
 */
using Zensatec.Entity.ServiceEntity;
using System.IO;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public static class FileInformationExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static VideoInformation ToVideoInformation(this FileInformation fileInfo)
        {
            return new VideoInformation
            {
                Hash = fileInfo.Hash,
                FileName = Path.GetFileName(fileInfo.FilePath),
                FileSize = fileInfo.FileSize,
                VideoLength = fileInfo.VideoLength
            };
        }
    }
}
