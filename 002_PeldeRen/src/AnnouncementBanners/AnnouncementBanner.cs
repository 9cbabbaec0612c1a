/*
 * Shows an announcement with a text and a link button. A host first asks CanShow whether a model
 * has text, then calls Initialize, which fills the text and button and expands $word$ tokens in
 * the model's link into the stored url. Clicking the button opens that url with the system's
 * default handler, but only if it is an absolute http or https address. Token values come from the
 * injected user manager, the entry assembly version and indexed string resources.
 */
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System;
using System.Linq;
using PeldeRen.Client.Pages.Homepage;
using Zensatec.Entity.ServiceEntity;

namespace AnnouncementBanners
{
    /// <summary>
    ///     AnnouncementBanner.xaml 的交互逻辑
    /// </summary>
    internal partial class AnnouncementBanner : InjectedUserControl
        , IControlInitialize<AnnouncementInterest>
    {
        /// <summary>
        /// Resolved link set by Initialize and read on click; it is never null after Initialize,
        /// because a null model Url becomes empty.
        /// </summary>
        private string url;

        [Torlatro.Injection.Inject]
        public Zensatec.ClientModel.IUserManager UserManager { get; set; }

        public AnnouncementBanner()
        {
            // Injection runs first so that UserManager is set before Initialize reads it.
            this.Inject();
            InitializeComponent();
        }

        private void LinkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Uri target;
            // An empty or relative url fails TryCreate, and any other scheme is rejected, so the
            // click then does nothing.
            if (Uri.TryCreate(url, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(target.AbsoluteUri);
            }
        }
        
        public bool CanShow(AnnouncementInterest model)
        {
            // A default model, or one whose text is empty or whitespace, is not shown.
            return model != default(AnnouncementInterest) && !string.IsNullOrWhiteSpace(model.Text);
        }

        public void Initialize(AnnouncementInterest model)
        {
            Text.Text = model.Text;
            LinkButton.Content = model.AnchorText;
            url = model.Url ?? string.Empty;
            System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.OfType<System.Text.RegularExpressions.Match>(System.Text.RegularExpressions.Regex.Matches(url, "\\$(\\w+?)\\$")), m => { return m.Value; })).ForEach(key => 
            {
                // $USERID$ and $ID$ get the same value: the user id when logged in, otherwise
                // resource string 20492.
                if(key.Equals("$USERID$"))
                {
                    url = url.Replace(key,
                        UserManager.Status.LoginStatus == Zensatec.ClientModel.LoginStatus.LoggedIn ? UserManager.Status.UserId.ToString() : GetString(20492));
                }
                else {
                    if(key.Equals("$ID$")) {
                        url = url.Replace(key,
                            UserManager.Status.LoginStatus == Zensatec.ClientModel.LoginStatus.LoggedIn ? UserManager.Status.UserId.ToString() : GetString(20492));
                    }
                    else {
                        if(key.Equals("$DDVERSION$"))
                        {
                            url = url.Replace(key, System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                        }
                        else {
                            // The token compared here is resource string 33180, and it is replaced
                            // with resource string 33204.
                            if(key.Equals(GetString(33180)))
                            {
                                url = url.Replace(key, GetString(33204));
                            }
                            else {
                                url = url.Replace(key, "");
                            }
                        }
                    }
                }
            });
        }
        
        /// <summary>
        /// Looks up a localized string by its numeric index.
        /// </summary>
        internal static string GetString(int index)
        {
            return Resources2.StringResources.GetString(index);
        }
    }
}
