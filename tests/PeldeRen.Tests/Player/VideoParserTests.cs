/*
 * Checks the video parser on media generated from ffmpeg's lavfi test sources. For a short video
 * it must read the duration and write a thumbnail. For an audio-only file it must keep the
 * duration while reporting that no thumbnail was made. MakeMedia is shared with the library tests
 * and needs an ffmpeg executable on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using Torlatro.Injection;
using Xunit;
using Zensatec.Player;
using Zensatec.Player.VideoParser;

namespace PeldeRen.Tests.Player
{
    public class VideoParserTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public VideoParserTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private string MakeMedia(string name, string source) => MakeMedia(m_folder, name, source);

        /// <summary>Writes a media file from an ffmpeg test source into the folder.</summary>
        internal static string MakeMedia(string folder, string name, string source)
        {
            var path = Path.Combine(folder, name);
            // -y overwrites an existing file, -v error limits the output to errors, and the output
            // path is quoted in case it contains spaces.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -y -f lavfi -i {source} \"{path}\"") { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
                // A nonzero exit code means the media file was not written, so the test stops
                // here.
                Assert.Equal(0, ffmpeg.ExitCode);
            }
            return path;
        }

        [Fact]
        public void ReadsTheDurationAndTakesAThumbnail()
        {
            var video = MakeMedia("clip.mp4", "testsrc=duration=3:size=160x120:rate=10");
            var thumbnail = Path.Combine(m_folder, "clip.png");

            PlayerRegister.RegisterInjection();
            // This test gets the parser through the injection registration, while the next one
            // constructs FFmpegVideoParser directly.
            var result = InjectionContext.Default.GetObject<IVideoParser>().ParseVideo(video, thumbnail);

            // The source lasts 3 seconds, and the range allows a tenth of a second either way.
            Assert.InRange(result.Duration.TotalSeconds, 2.9, 3.1);
            Assert.False(result.ThumbnailFailed);
            Assert.True(File.Exists(thumbnail));
        }

        [Fact]
        public void WithoutAVideoStreamKeepsTheDurationAndTakesNoThumbnail()
        {
            var audio = MakeMedia("tone.m4a", "sine=duration=2");
            var thumbnail = Path.Combine(m_folder, "tone.png");

            var result = new FFmpegVideoParser().ParseVideo(audio, thumbnail);

            Assert.InRange(result.Duration.TotalSeconds, 1.9, 2.1);
            Assert.True(result.ThumbnailFailed);
            Assert.False(File.Exists(thumbnail));
        }
    }
}
