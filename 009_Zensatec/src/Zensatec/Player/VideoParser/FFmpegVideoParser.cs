/*
 * Reads a video file's duration through MediaInformation and, when asked and the file has a video
 * stream, writes a single-frame thumbnail with FFmpeg. Errors during the FFmpeg step are not
 * thrown; they are reported through ThumbnailFailed.
 */
using System;
using System.IO;
using Zensatec.Player.MediaInfo;
using FFMpegCore;
using FFMpegCore.Enums;

namespace Zensatec.Player.VideoParser
{
  public class FFmpegVideoParser : IVideoParser
  {
    public VideoParseResult ParseVideo(
      string videoFile, string thumbnailFilePath, bool parseThumbnail = true)
    {
      MediaInformation mediaInfo = new MediaInformation(videoFile);

      VideoParseResult result = new VideoParseResult()
      {
        Duration = mediaInfo.Duration
      };

      // A skipped thumbnail also counts as a failure, so a file with no video stream returns only
      // its duration with ThumbnailFailed set.
      if (!parseThumbnail || mediaInfo.VideoCount <= 0)
      {
        result.ThumbnailFailed = true;
        return result;
      }

      try
      {
        TimeSpan position;
        // The seek point scales with length. A 3-minute video takes its frame at 1 minute, a
        // 20-second one at 5 seconds, and one of 10 seconds or less uses the first frame.
        if (mediaInfo.Duration.TotalMinutes > 6)
          position = TimeSpan.FromMinutes(5);
        else if (mediaInfo.Duration.TotalMinutes > 2)
          position = TimeSpan.FromMinutes(1);
        else if (mediaInfo.Duration.TotalSeconds > 45)
          position = TimeSpan.FromSeconds(30);
        else
          position = mediaInfo.Duration.TotalSeconds > 10 ? TimeSpan.FromSeconds(5) : TimeSpan.Zero;

        // Audio and subtitle streams are dropped, and exactly one frame is written, overwriting
        // any existing file at the thumbnail path.
        FFMpegArguments.FromFileInput(videoFile, true,
            options => options.Seek(position)
              .DisableChannel(Channel.Subtitle)
              .DisableChannel(Channel.Audio)
              .WithHardwareAcceleration(HardwareAccelerationDevice.Auto))
          .OutputToFile(thumbnailFilePath, true,
            options => options.WithFrameOutputCount(1)
              .WithCustomArgument("-hide_banner -loglevel error"))
          .ProcessSynchronously(true, new FFOptions() { TemporaryFilesFolder = Path.Combine(Path.GetTempPath(), "ffmpeg") });
      }
      catch
      {
        // Any exception from FFmpeg is swallowed, and the duration already read is still returned.
        result.ThumbnailFailed = true;
      }

      return result;
    }
  }
}
