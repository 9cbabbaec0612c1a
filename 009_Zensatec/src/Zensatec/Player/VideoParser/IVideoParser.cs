/*
 * One-method contract that parses a video file, with thumbnail parsing on by default.
 */
namespace Zensatec.Player.VideoParser
{
    public interface IVideoParser
    {
        VideoParseResult ParseVideo(string videoFile, string thumbnailFilePath, bool parseThumbnail = true);
    }
}
