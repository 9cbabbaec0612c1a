/*
 * Opens a video file with a player that a single, process-wide media factory creates, and reads
 * the video's duration. It can also save one rendered frame as a JPEG thumbnail. The factory is
 * built lazily on first use and shared by every instance, while each call creates its own player
 * and media and disposes both. Muted playback is started and moved to 20% of the length, and the
 * call polls the media state until it plays, ends or fails. If polling runs out of time, a result
 * marked as timed out comes back early with no duration.
 */
using Zensatec.Player.VideoParser;
using Declarations;
using Declarations.Media;
using Declarations.Players;
using Implementation;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace MediaFactoryParsers
{
    /// <summary>
    /// Parses with a fresh player per call from one shared factory; the state loop gives up after
    /// five seconds.
    /// </summary>
    internal class MediaFactoryVideoParser : IVideoParser
    {

        static MediaFactoryVideoParser()
        {
            // ExecutionAndPublication lets only one thread run CreateMediaPlayerFactory, even if
            // several first calls race, and all callers then share that one factory.
            _mediaPlayerFactory = new Lazy<IMediaPlayerFactory>(CreateMediaPlayerFactory, LazyThreadSafetyMode.ExecutionAndPublication);
        }


        private static readonly Lazy<IMediaPlayerFactory> _mediaPlayerFactory;

        private static IMediaPlayerFactory CreateMediaPlayerFactory()
        {
            var options = new string[]
            {
                "<vlc-option-1>",
                "<vlc-option-2>",
                "<vlc-option-3>",
                "<vlc-option-4>",
                "<vlc-option-5>",
                "<vlc-option-6>",
            };
            return new MediaPlayerFactory(options, false, false);
        }


        public VideoParseResult ParseVideo(string videoFile, string thumbnailFilePath, bool parseThumbnail)
        {
            var result = new VideoParseResult();

            using (var player = _mediaPlayerFactory.Value.CreatePlayer<IVideoPlayer>())
            {
                // The custom renderer is set to a 400x225 32-bit RGB bitmap before Open and Play,
                // and CurrentFrame is later saved from this buffer as the thumbnail.
                player.CustomRenderer.SetFormat(new BitmapFormat(400, 225, ChromaType.RV32));

                using (var media = _mediaPlayerFactory.Value.CreateMedia<IMediaFromFile>(videoFile))
                {
                    player.Open(media);
                    media.Parse(true);

                    // play主要是parse视频 获取信息
                    player.Mute = true;
                    player.Play();
                    // Seeking to 0.2 aims the thumbnail at a frame a fifth of the way in rather
                    // than the opening frame.
                    player.Position = 0.2f;
                    // Waits until playing, ended or failed; after the count passes 5000 the player
                    // is stopped and the result marked as timed out.
                    int ptr = 0;
                    while (media.State != MediaState.Playing
                           && media.State != MediaState.Ended
                           && media.State != MediaState.Error)
                    {
                        System.Threading.Thread.Sleep(100);
                        ptr += 100;
                        // The count only grows by 100 per sleep, so it first passes 5000 at 5100,
                        // after 51 sleeps or about 5.1 seconds of waiting.
                        if (ptr > 5000)
                        {
                            player.Stop();
                            result.IsTimeout = true;
                            // Returning here still disposes the media and the player through the
                            // enclosing using blocks.
                            return result;
                        }
                    }

                    // player.Length is read as milliseconds, so a value of 90000 gives a duration
                    // of 1:30.
                    result.Duration = TimeSpan.FromMilliseconds(player.Length);

                    if (parseThumbnail)
                    {
                        // An existing thumbnail file is left untouched and no frame is grabbed,
                        // but the duration is still reported.
                        if (!File.Exists(thumbnailFilePath))
                        {
                            // The one-second pause gives the renderer time to draw frames after
                            // the seek before CurrentFrame is saved.
                            Thread.Sleep(1000);
                            player.CustomRenderer.CurrentFrame.Save(thumbnailFilePath, ImageFormat.Jpeg);
                        }
                    }

                    player.Stop();
                }

            }
            return result;
        }

    }
}
