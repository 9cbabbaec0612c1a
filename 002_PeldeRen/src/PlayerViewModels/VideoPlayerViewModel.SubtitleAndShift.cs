/*
 * Handles three player commands: turning subtitles on or off, shifting playback time, and shifting
 * subtitle delay. Each command posts an EventHub notification that describes the resulting state.
 * Both shift commands parse a numeric offset, treat a near-zero offset as a reset to zero, and
 * otherwise add it to the current value.
 */
using Zensatec.Player;
using System;
using System.Globalization;
using System.Linq;
using Torlatro.EventService;
using Resources2;

namespace PlayerViewModels
{
	internal partial class VideoPlayerViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged, System.IDisposable, PeldeRen.Client.Player.IVideoPlayerViewModel
	{
		private async void ToggleSubtitle()
		{
			if (this.mediaPlayer == null)
			{
				return;
			}
			// An id above zero is stored in subtitleTrackIndex before being set to -1; otherwise
			// the first listed track matching IsSubtitleTrackToRestore is selected.
			if (this.mediaPlayer.SubtitleId > 0)
			{
				this.subtitleTrackIndex = this.mediaPlayer.SubtitleId;
				this.mediaPlayer.SubtitleId = -1;
			}
			else
			{
				TrackInfo trackInfo = this.mediaPlayer.GetSubtitleList().FirstOrDefault(this.IsSubtitleTrackToRestore);
				if (trackInfo != null)
				{
					this.mediaPlayer.SubtitleId = Convert.ToInt32(trackInfo.Id);
					await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71788) + trackInfo.Name, null);
				}
			}
		}

		private async void AdjustShiftTime(object obj)
		{
			// The invariant culture makes "0.5" parse the same way in every locale, and
			// non-numeric text throws.
			float offset = float.Parse(obj.ToString(), CultureInfo.InvariantCulture);
			// For example, "0" resets the shift to 0, while "0.5" with a current ShiftTime of 1.0
			// requests 1.5.
			if (Math.Abs(offset) < 0.01f)
			{
				this.ApplyPlaybackRate(0f);
			}
			else
			{
				this.ApplyPlaybackRate(this.story.ShiftTime + offset);
			}
			// The message is chosen from ShiftTime as read after ApplyPlaybackRate, and a negative
			// shift is shown as its absolute value.
			if (Math.Abs(this.story.ShiftTime) < 0.01f)
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71688), null);
			}
			else if (this.story.ShiftTime > 0f)
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71704) + this.story.ShiftTime.ToString() + StringResources.GetString(71718), null);
			}
			else
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71730) + Math.Abs(this.story.ShiftTime).ToString() + StringResources.GetString(71718), null);
			}
		}

		private async void AdjustSubtitleDelay(object obj)
		{
			if (obj == null || this.mediaPlayer == null)
			{
				return;
			}
			double offset = double.Parse(obj.ToString(), CultureInfo.InvariantCulture);
			// For example, a delay of 0.2 plus "-0.2" gives 0, which is reported with the zero
			// message.
			if (Math.Abs(offset) < 0.01)
			{
				this.mediaPlayer.SubtitleDelay = 0d;
			}
			else
			{
				this.mediaPlayer.SubtitleDelay += offset;
			}
			if (Math.Abs(this.mediaPlayer.SubtitleDelay) < 0.01)
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71744), null);
			}
			else if (this.mediaPlayer.SubtitleDelay > 0d)
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71760) + this.mediaPlayer.SubtitleDelay.ToString() + StringResources.GetString(71718), null);
			}
			else
			{
				await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(71774) + Math.Abs(this.mediaPlayer.SubtitleDelay).ToString() + StringResources.GetString(71718), null);
			}
		}
	}
}
