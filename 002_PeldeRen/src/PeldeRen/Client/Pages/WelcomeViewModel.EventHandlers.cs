/*
 * Handles user actions and app events for the welcome page. OpenUrlOrBt trims the typed URL, tries
 * to resolve it through LiveAddressResolver, and stores any resolved source on AppHost. It then
 * switches to the first page and raises a LoadEvent, or shows a message box and stops if the link
 * is rejected. The other handlers open the account dialog on the UI thread, launch a browser, and
 * keep the three login flags and the layout in step with login status.
 */
using Account.Views;
using App.UiDispatch;
using Zensatec.ClientModel;
using FirstFloor.ModernUI;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Linking;
using LiveResolver;
using LiveChannelBindings;
using ResolverErrors;
using StreamModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using static Torlatro.EventService.EventBaseExtension;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        private async void OpenUrlOrBt()
        {
            // Empty or whitespace input returns silently, with no message box.
            if (string.IsNullOrWhiteSpace(InputUrl)) return;

            var url = InputUrl.Trim();

            Logger.Info("#EvveFen: 尝试解析" + url);

            try
            {
                // Any URL containing this marker, in any letter case, is sent to the
                // UriFormatException handler below without being resolved.
                if (url.IndexOf("xunlei", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    throw new UriFormatException();

                // A non-null result replaces the URL with the resolved one and stores it as a
                // one-entry list. A null result clears the list, and the trimmed input is loaded
                // unchanged.
                StreamInfo dlink = await LiveAddressResolver.ResolveAsync(url, true);

                if (dlink != null)
                {
                    url = dlink.GetUrl();

                    Logger.Info("#EvveFen: 试获取到解析链接" + url);

                    var reqlist = new List<SourceBinding>();
                    reqlist.Add(new SourceBinding { Source = dlink.Source, Label = dlink.GetLabel() });
                    AppHost.Requiredlist = reqlist;
                }
                else
                {
                    AppHost.Requiredlist = null;
                }


                Logger.Info("#EvveFen: 试获取到解析链接" + url);
            }
            catch (ResolveFailedException)
            {

                // Each failure branch returns, so no LoadEvent is raised for a rejected link.
                await Torlatro.EventService.EventBaseExtension.Invoke(new MessageBoxEvent("不支持的链接", "EvveFen: 请将ed2k、magnet、torrent链接拖动到本窗口或输入框中以下载", MessageBoxButton.OK), null);
                return;
            }
            catch (UriFormatException)
            {

                await Torlatro.EventService.EventBaseExtension.Invoke(new MessageBoxEvent("请输入正确的链接", "EvveFen: 支持迅雷、FlashGet、旋风、ed2k、magnet、BT链接", MessageBoxButton.OK), null);
                return;
            }

            // The first page is selected before the single-URL LoadEvent is raised.
            AppHost.SetSelectedIndex(0);
            await Torlatro.EventService.EventBaseExtension.Invoke(new LoadEvent(new[] { url }), null);
        }

        internal async Task OnRegisterRequired(RegisterRequiredEvent arg)
        {
            // The modal account window is created and shown through the UI dispatcher, since the
            // event may arrive on another thread.
            DispatcherInvoker.InvokeOnUiThread(new Action(() => new AccountWindow(arg).ShowDialogEx()), DispatcherPriority.Normal);
        }

        internal async Task OnShowBrowser(ShowBrowserEvent arg)
        {
            Process.Start(arg.Url);
        }

        private async void UpdateLoginStatus(LoginStatusChangedEventArgs e)
        {
            // Each of the three listed statuses leaves exactly one flag true. Any other status
            // leaves the flags unchanged.
            switch (e.NewLoginStatus)
            {
                case LoginStatus.LoggedOut:
                    IsLoggedOut = true;
                    IsLoggingIn = false;
                    IsLoggedIn = false;
                    break;
                case LoginStatus.LoggingIn:
                    IsLoggedOut = false;
                    IsLoggingIn = true;
                    IsLoggedIn = false;
                    break;
                case LoginStatus.LoggedIn:
                    IsLoggedOut = false;
                    IsLoggingIn = false;
                    IsLoggedIn = true;
                    break;
            }

            // The layout is rebuilt for every status except LoggingIn, so it updates once login
            // has settled.
            if (e.NewLoginStatus != LoginStatus.LoggingIn)
            {
                await InitLayout();
            }
        }
    }
}
