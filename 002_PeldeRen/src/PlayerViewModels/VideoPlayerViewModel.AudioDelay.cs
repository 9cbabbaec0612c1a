/*
 * Two handlers each take a numeric command parameter, parse it with the invariant culture, and
 * either add it to a media player setting or, when it is near zero, reset that setting. The first
 * shifts the audio delay and pushes a message about the result. The second changes the playback
 * rate, passes the new rate to the storyboard and the stored options, then pushes a message.
 */
using Zensatec.Player;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PlayerViewModels
{
    /// <summary>
    /// 视频播放部分ViewModel
    /// </summary>

    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        /// <summary>
        /// 调整音频延时，为0时重置
        /// </summary>
        public async void Increaseastms(object obj)
        {
            if (obj == null)
                return;
            if (mediaPlayer == null)
                return;
            // Converting to text first lets a string or a boxed number serve as the parameter,
            // e.g. "-0.5" gives -0.5.
            var delta = double.Parse(Convert.ToString(obj, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // A delta smaller than 0.01 in size acts as a reset, so passing 0 sets the delay back
            // to 0 instead of adding nothing.
            if (Math.Abs(delta) < 0.01)
                mediaPlayer.AudioDelay = 0d;
            else
                mediaPlayer.AudioDelay = mediaPlayer.AudioDelay + delta;

            // Checks the resulting delay rather than the delta, so steps that cancel out, such as
            // +0.5 then -0.5, also land here.
            if (Math.Abs(mediaPlayer.AudioDelay) < 0.01)
            {
                await EventHub.Enqueue("MessagePushEvent", "0啊哈这会儿字幕延时为0用不了");
                return;
            }
            if (mediaPlayer.AudioDelay > 0d)
            {
                await EventHub.Enqueue("MessagePushEvent", "啊哈，字幕延时变为" + mediaPlayer.AudioDelay.ToString() + "s");
                return;
            }
            // Negative delays are reported by their magnitude, e.g. -1.5 is shown as 1.5.
            await EventHub.Enqueue("MessagePushEvent", "啊哈，字幕提前了" + Math.Abs(mediaPlayer.AudioDelay).ToString() + "s");
        }
        /// <summary>
        ///  调整播放速度，为0时重置为1x
        /// </summary>
        public async void Resetaudioms(object obj)
        {
            if (obj == null)
                return;
            if (mediaPlayer == null)
                return;
            var delta = float.Parse(Convert.ToString(obj, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // The reset threshold here is 0.001, so a parameter of 0 restores 1x.
            if (Math.Abs(delta) < 0.001)
                mediaPlayer.PlaybackRate = 1f;
            else
                mediaPlayer.PlaybackRate = mediaPlayer.PlaybackRate + delta;

            // The storyboard and the saved options read the rate back from the player, so all
            // three hold the same value.
            story.SetDurationRateFactor(mediaPlayer.PlaybackRate);
            context.Options.PlaybackRate = mediaPlayer.PlaybackRate;
            await EventHub.Enqueue("MessagePushEvent", "原来，" + string.Format("播放速度可以{0}x？", mediaPlayer.PlaybackRate));
        }

    }
}
