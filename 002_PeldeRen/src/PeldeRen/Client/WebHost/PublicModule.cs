/*
 * Serves the web host's login page, form login, logout, background image and a JSON server-info
 * endpoint through Nancy routes registered in the constructor. The login GET redirects a user who
 * is already signed in, or signs in the anonymous user when web authentication is disabled.
 * Otherwise it renders ui.cshtml with a background image URL and an accent color taken from
 * application resources. The POST checks the form credentials and signs the user in. Both the
 * login view and the background route build the image path from the appearance config.
 */
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.Extensions;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.IO;
using Zensatec.Configuration;

namespace PeldeRen.Client.WebHost
{
    public class PublicModule : NancyModule
    {
        public PublicModule() : base()
        {
            // One handler serves three paths. The signed-in check comes first, so an authenticated
            // user is sent to the index instead of seeing the form again.
            Get[@"/ui"] = Get[@"/ui/login"] = Get[@"/login"] = parameters =>
            {
                if (this.Context.CurrentUser != null)
                {
                    return this.Context.GetRedirect("/ui/index");
                }

                if (!GlobalConfig.WebHost.Config.EnableWebAuthentication)
                {
                    // With authentication off, every visitor is logged in as the anonymous GUID
                    // with a null expiration.
                    return this.LoginAndRedirect(UserDatabase.ANONYMOUS_GUID, null, "/ui/index");
                }

                string bgImage = "/ui/img/defaultBg.jpg";
                string imageFile = @"Skin\" + GlobalConfig.Appearance.Config.BackgroundImageFile;
                if (!String.IsNullOrWhiteSpace(imageFile) && File.Exists(imageFile))
                {
                    // Points the page at the /ui/background route, which streams the same Skin
                    // file.
                    bgImage = @"/ui/background";
                }
                string color;
                object value = Application.Current.Resources["Color.MetroBlue"];
                // Falls back to a fixed color when the resource is missing or not a Color; for
                // example, R=0x1B, G=0xA1, B=0xE2 formats as "#1ba1e2".
                if (value is Color acolor)
                    color = String.Format("#{0:x2}{1:x2}{2:x2}", acolor.R, acolor.G, acolor.B);
                else
                    color = "#66ccff";
                return View[@"ui.cshtml", new
                {
                    BackgroundImage = bgImage,
                    Color = color,
                    Query = Request.Query.msg.HasValue
                }];
            };

            Get[@"/"] = GetServerInfo;
            Get[@"/logout"] = parameters =>
            {
                return this.LogoutAndRedirect("/ui");
            };
            Post[@"/ui"] = parameters =>
            {
                Guid? userid = UserDatabase.ValidateUser((string)this.Request.Form.username, (string)this.Request.Form.password);
                if (userid == null)
                {
                    return this.Context.GetRedirect("/ui/login?msg=InvalidUserOrPassword");
                }
                // Without RememberMe the expiration stays null. The field only has to be present,
                // whatever its value, to set expiry 14 days from local time.
                DateTime? cookieExpiration = null;
                if (Request.Form.RememberMe.HasValue)
                {
                    cookieExpiration = DateTime.Now.AddDays(14.0);
                }
                return this.LoginAndRedirect(userid.Value, cookieExpiration, "/ui/index");
            };
            // The true flag registers Nancy's async route form, whose handler also receives a
            // CancellationToken.
            Get[@"/ui/background", true] = RespondWithBackgroundImageAsync;
            Get[@"/sw"] = GetServerInfo;
        }

        private async Task<dynamic> RespondWithBackgroundImageAsync(dynamic o, CancellationToken a)
        {
            String image = @"Skin\" + GlobalConfig.Appearance.Config.BackgroundImageFile;
            return Response.AsFile(image);
        }

        private dynamic GetServerInfo(dynamic parameters)
        {
            // TokenRequired reports whether an ApiToken is configured. The same payload answers
            // both "/" and "/sw".
            return Response.AsJson(new
            {
                Message = "Welcome",
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                Time = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                TokenRequired = !String.IsNullOrWhiteSpace(GlobalConfig.WebHost.Config.ApiToken)
            }, HttpStatusCode.OK);
        }
    }
}
