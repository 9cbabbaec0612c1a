/*
 * Web API handlers that report playback state and change the player's volume. GetStatus fetches
 * the shared context from the injection container and copies the current match and player kernel
 * into a CurrentVideoInfo. SetVolume reads a volume from the request and hands it to the event hub
 * on the UI thread.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Download;
using Zensatec.Player;
using Nancy;
using Nancy.Responses;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Zensatec.Provider;

using MediaStatus = Zensatec.Player.MediaStatus;
using Torlatro.EventService;
using System.Windows;
using System.Net.Http.Headers;
using OctoTorrent.Common;
using System.Windows.Threading;
using App.UiDispatch;



#pragma warning disable CS1998
namespace PeldeRen.Client.WebHost
{
    /// <summary>
    /// 用于Webserver的Api
    /// </summary>
    public partial class ApiModule : NancyModule
    {


        /// <summary>
        /// 获取播放状态
        /// </summary>
        public async Task<dynamic> GetStatus()
        {
            // The context is looked up on each call, so every request sees the current match and
            // player.
            var context = Torlatro.Injection.InjectionContext.Default.GetObject<IContext>();
            var info = new CurrentVideoInfo();
            info.EpisodeId = context.CurrentMatch?.EpisodeId;
            info.AnimeTitle = context.CurrentMatch?.AnimeTitle;
            info.EpisodeTitle = context.CurrentMatch?.EpisodeTitle;
            // With no player kernel, defaults apply: not playing, duration and position 0, not
            // seekable, volume 100.
            info.Playing = context.PlayerKernel?.Status == MediaStatus.Playing;
            info.Duration = context.PlayerKernel?.VideoDuration ?? 0;
            info.Position = context.PlayerKernel?.Position ?? 0;
            info.Seekable = context.PlayerKernel?.Seekable ?? false;
            info.Volume = context.PlayerKernel?.Volume ?? 100;
            return info;
        }

        /// <summary>
        /// 调节视频音量
        /// </summary>
        public async Task<dynamic> SetVolume(dynamic o)
        {
            // The volume is read from the dynamic request object and passed on as given.
            int volume = o.volume;
            // The event is queued on the UI thread without being awaited, so 200 is returned
            // before the volume actually changes.
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
            {
                await EventHub.Enqueue(ZensatecPlayerEvent.SetVolume, volume);
            }), DispatcherPriority.Normal);
            return 200;
        }
    }
}
