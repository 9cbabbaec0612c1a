/*
 * Sends a user-typed bullet comment (DmItem) during playback. Post first drops the request when a
 * send is in progress, the player is missing, stopped, idle or failed, or the message is blank. It
 * then makes sure a match is chosen and the user is logged in. Next it stamps the item and, for
 * file loads only, shows it locally. Finally it sends the item, raises an event and holds a
 * five-second cooldown.
 */
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using FirstFloor.ModernUI;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.Player;
using Torlatro.DmEngine;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Resources2;
using System;
using System.Threading.Tasks;
using System.Windows;
namespace PlayerViewModels
{
    internal partial class VideoPlayerViewModel : InjectedNotifyPropertyChanged, IDisposable, IVideoPlayerViewModel
    {
        /// <summary>
        /// 发送弹幕
        /// </summary>
        async void Post(object comment)
        {
            Logger.Info(StringResources.GetString(71890));
            // The cast throws if the command parameter is not a DmItem.
            DmItem dmitem = (DmItem)comment;
            // IsSending works as a throttle: it is set before sending and cleared only after the
            // five-second delay, so repeat posts in that window are ignored.
            if (this.IsSending) return;
            if (this.mediaPlayer == null)
                return;
            if (this.mediaPlayer.Status == MediaStatus.Stopped)
                return;
            if (this.mediaPlayer.Status == MediaStatus.NothingSpecial)
                return;
            if (this.mediaPlayer.Status == MediaStatus.Error)
                return;
            if (String.IsNullOrWhiteSpace(dmitem.Message))
                return;
            // If the user cancels the prompt, nothing is sent. Otherwise the match picked in the
            // dialog replaces the context's current match.
            if (this.context.CurrentMatch == null || this.context.CurrentMatch.IsEmptyMatch())
            {
                Logger.Info(StringResources.GetString(71936));
                var matchMessageBox = new MessageBoxEvent(StringResources.GetString(71984) + Environment.NewLine + StringResources.GetString(72042),
                                    StringResources.GetString(72062),
                                    MessageBoxButton.OKCancel);
                await matchMessageBox.Invoke();
                if (matchMessageBox.MessageBoxResult != MessageBoxResult.OK)
                    return;
                var viewmodel = new ChooseMatchWindowViewModel(null, this.context.CurrentFile,false);
                new ChooseMatchWindow(viewmodel).ShowDialogEx();
                this.context.CurrentMatch = viewmodel.Result;
            }
            // The comment is dropped even when the user accepts; OK only navigates away so the
            // user can log in.
            if (this.userManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                var loginMessageBox = new MessageBoxEvent(StringResources.GetString(72076),
                                    StringResources.GetString(72188),
                                    MessageBoxButton.OKCancel);
                await loginMessageBox.Invoke();
                if (loginMessageBox.MessageBoxResult == MessageBoxResult.OK)
                    this.frameHelper.Navigate(StringResources.GetString(12472));
                return;
            }
            IsSending = true;
            Logger.Info(StringResources.GetString(72210) + dmitem.Message);
            // Capture the playback position now; it replaces the story time at 77.
            float position = (float)this.cachedPosition.TotalSeconds;
            dmitem.ID = -1;
            dmitem.Pool = 0;
            dmitem.Size = 25;
            // The local copy is scheduled one second past the story's current time. The sent copy
            // later uses the playback position instead, so AddComment must run before Time is
            // overwritten.
            dmitem.Time = this.story.CurrentTime + 1f;
            dmitem.Timestamp = 0;
            if (this.userManager.Status.LoginStatus == LoginStatus.LoggedIn)
                dmitem.UserID = this.userManager.Status.UserId.ToString();
            else
                dmitem.UserID = StringResources.GetString(20492);
            // Only for file loads is the comment also added to the visual item collection.
            if (this.context.GetLoadType() == LoadType.File)
                this.context.VisualItemCollection.AddVisualDmItems(this.story.AddComment(dmitem));
            dmitem.Time = position;
            await this.commentManager.SendComment(dmitem);
            await EventHub.Enqueue<string>(StringResources.GetString(20082), StringResources.GetString(72260), null);
            // The input box is cleared only after this cooldown.
            await Task.Delay(TimeSpan.FromSeconds(5));
            IsSending = false;
            this.InputingComment = "";
        }
    }
}
