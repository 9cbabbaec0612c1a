/*
 * Extracts one still frame from a video at a given time into an image file by running ffmpeg
 * through FFMpegCore.
 */
using FFMpegCore;
using FFMpegCore.Enums;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Zensatec.Player.Thumbnail
{
    public class FFmpegThumbnailGenerator
    {
        public async static Task<bool> GetThumbnail(string videoFile,string imageFile,TimeSpan time)
        {
            // Seeking on the input and dropping audio and subtitle streams leaves only video to
            // decode; passing false to ProcessAsynchronously makes an ffmpeg failure return false
            // instead of throwing.
            return await FFMpegArguments
                .FromFileInput(videoFile, true, options => options.Seek(time).DisableChannel(Channel.Subtitle).DisableChannel(Channel.Audio))
                .OutputToFile(imageFile, true, options => options.WithFrameOutputCount(1).WithCustomArgument(""))
                .ProcessAsynchronously(false, new FFOptions { BinaryFolder = Path.Combine(Environment.CurrentDirectory, "") });

        } 
    }
}
