using System;

namespace Zensatec.Player.VideoParser
{
  public class VideoParseResult
  {
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// True when thumbnails were off, the file has no video stream, or saving threw.
    /// </summary>
    public bool ThumbnailFailed { get; set; }

    /// <summary>
    /// True when the player did not reach a readable state in time.
    /// </summary>
    public bool IsTimeout { get; set; }
  }
}
