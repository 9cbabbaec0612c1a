/*
 * Reports a video's duration and can write a 400x225 snapshot, using one VlcPlayer that the whole
 * process shares. The player is built lazily on the dispatcher and is reused by every call. Each
 * call loads its file into that same player, plays it from 20% of the length, waits up to about
 * five seconds for a settled state and then stops the player. The snapshot and the duration are
 * taken only if the player is still playing.
 */
using Zensatec.Player.VideoParser;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Wpf;
using System;
using System.Threading;
using System.Windows.Threading;

namespace Zensatec.Player
{
    public class Vlc2KernelVideoParser : IVideoParser
    {

        static Vlc2KernelVideoParser()
        {
            // The player is built inside DispatchHelper.Invoke so that the WPF object is made
            // through the dispatcher, and the lambda writes the captured local that this factory
            // returns.
            _mediaPlayer = new Lazy<Meta.Vlc.Wpf.VlcPlayer>(() =>
            {
                Meta.Vlc.Wpf.VlcPlayer player = null;
                DispatchHelper.Invoke(() =>
                {
                    player = new Meta.Vlc.Wpf.VlcPlayer(true);
                    // NewVlcInstance gives this player its own VLC instance.
                    player.CreateMode = PlayerCreateMode.NewVlcInstance;
                    player.EndBehavior = EndBehavior.Stop;
                    var options = new string[]
                    {
                        "<vlc-option-1>",
                        "<vlc-option-2>",
                        "<vlc-option-3>",
                        "<vlc-option-4>",
                        "<vlc-option-5>",
                        "<vlc-option-6>",
                        "<vlc-option-7>",
                    };
                    player.Initialize(AppDomain.CurrentDomain.BaseDirectory, options);
                }, DispatcherPriority.Normal);
                return player;
            }, LazyThreadSafetyMode.ExecutionAndPublication);

        }

        private static readonly Lazy<Meta.Vlc.Wpf.VlcPlayer> _mediaPlayer;

        private Meta.Vlc.Wpf.VlcPlayer MediaPlayer => _mediaPlayer.Value;


        public VideoParseResult ParseVideo(string videoFile, string thumbnailFilePath, bool parseThumbnail)
        {
            // Counts as failed until a snapshot is taken.
            VideoParseResult result = new VideoParseResult { ThumbnailFailed = true };
            // play主要是parse视频 获取信息
            MediaPlayer.LoadMedia(videoFile);
            MediaPlayer.Play();

            MediaPlayer.Position = 0.2f;

            // wait meta warm up
            int ptr = 0;
            while (MediaPlayer.State != MediaState.Playing
                   && MediaPlayer.State != MediaState.Ended
                   && MediaPlayer.State != MediaState.Error)
            {
                System.Threading.Thread.Sleep(100);
                ptr += 100;
                // The first time this passes 5000 is at 5100, after 51 polls of 100 ms.
                if (ptr > 5000)
                {
                    MediaPlayer.Stop();
                    result.IsTimeout = true;
                    return result;
                }
            }

            if (parseThumbnail)
            {
                Thread.Sleep(1000);
                // A clip that ended or failed during the one-second pause gets no snapshot.
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.VlcMediaPlayer.TakeSnapshot(thumbnailFilePath, 400u, 225u);
                    result.ThumbnailFailed = false;
                }
            }

            // Ended or Error states give a zero duration, even when the loop exited normally,
            // because Length is read only while the player is playing.
            result.Duration = MediaPlayer.State == MediaState.Playing ? MediaPlayer.Length : TimeSpan.Zero;
            MediaPlayer.Stop();
            return result;
        }

    }
}
