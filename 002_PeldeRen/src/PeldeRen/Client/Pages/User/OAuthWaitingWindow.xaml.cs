/*
 * Signs the user in through an external Google or Apple page and waits for the resulting token. On
 * load it asks UserManager for a sign-in URL keyed by a fresh GUID and opens it with
 * Process.Start. It then polls a query URL for that GUID about once a second. When a JWT arrives,
 * it is stored in GlobalConfig and the dialog closes with DialogResult true. Closing the window
 * stops the polling.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Net.Http;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Newtonsoft.Json;
using System.Diagnostics;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;

namespace PeldeRen.Client.Pages.User
{
    /// <summary>
    /// OAuthWaitingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OAuthWaitingWindow : InjectedWindow
    {
        private readonly OAuthType _oAuthType;
        [Inject] public IUserManager UserManager { get; set; }

        public OAuthWaitingWindow(OAuthType oAuthType)
        {
            InitializeComponent();
            _oAuthType = oAuthType;
            switch (_oAuthType)
            {
                case OAuthType.Google:
                    this.LoginTextBlock.Text = "谷歌用户登录中...";
                    break;

                case OAuthType.Apple:
                    this.LoginTextBlock.Text = "Apple 用户登录中...";
                    break;

                // Only Google and Apple are accepted; any other value throws before the window is
                // shown.
                default:
                    throw new ArgumentOutOfRangeException(nameof(oAuthType), oAuthType, null);
            }
        }
        private async void OnLoad(object sender, RoutedEventArgs e)
        {
            // The same GUID goes into both the sign-in URL and the query URL, linking the browser
            // sign-in to this poll.
            var uuid = Guid.NewGuid();
            var oAuthUrl = this.UserManager.GetAuthenticationUrl(this._oAuthType,uuid);
            if (string.IsNullOrWhiteSpace(oAuthUrl))
            {
                this.DialogResult = false;
                this.Close();
                return;
            }

            Process.Start(oAuthUrl);
            var closed = false;
            // The flag ends the loop once the window closes, and is rechecked after each request
            // so a late response is not applied.
            this.Closed += (s, args) => closed = true;
            await Task.Delay(1000);
            var queryUrl = this.UserManager.GetAuthenticationQueryUrl(uuid);
            var client = HttpClientFactory.Default.GetHttpClient();
            // This serves only as a shape for DeserializeAnonymousType; a reply without jwtToken
            // leaves it empty and polling continues.
            var result = new { jwtToken = "" };
            while (!closed)
            {
                try
                {
                    var content = await client.GetStringAsync(queryUrl);
                    if (closed)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(content))
                    {
                        result = JsonConvert.DeserializeAnonymousType(content, result);
                        if (!string.IsNullOrWhiteSpace(result.jwtToken))
                        {
                            GlobalConfig.User.Config.JwtToken = result.jwtToken;
                            GlobalConfig.User.Save();
                            this.DialogResult = true;
                            this.Close();
                            return;
                        }
                    }
                    await Task.Delay(1000);
                }
                catch (Exception exception)
                {
                    // Failed requests or parses are logged and retried after a second.
                    Logger.Debug(exception, GetType().Name, "进入登录等待时发生错误或用户取消");
                    await Task.Delay(1000);
                }
            }
        }

    }
}
