/*
 * Plain public fields describing a video file by hash, name, length and size.
 */
using Newtonsoft.Json;

namespace Zensatec.Entity.ServiceEntity
{
    public class VideoInformation
    {
        public string Hash;
        public string FileName;
        public int VideoLength;
        public long FileSize;
    }
}
