/*
 * Event data wrapping the updated VideoFile, which the constructor sets but which stays writable
 * afterwards.
 */
using Zensatec.ClientModel.Cache;
using System;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public class VideoUpdatedEventArgs : EventArgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VideoUpdatedEventArgs(VideoFile videoFile)
        {
            VideoFile = videoFile;
        }

        public VideoFile VideoFile { get; set; }
    }
}
