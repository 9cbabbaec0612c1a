/*
 * Starts a user login and prepares the library at startup. The QQ and Weibo entry points both go
 * through LoginWithOAuthAsync. InitializeLibrary strips the command line down to non-switch
 * arguments and runs the login attempt alongside library initialization. It then loads those
 * arguments, and only after login settles does it check offline comments and run queued commands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using Torlatro.Injection;
using PeldeRen;
using Torlatro.Injection.ModernUI;
using System.Runtime.CompilerServices;
using Torlatro.EventService.Event;
using Torlatro.EventService;
using Application = System.Windows.Application;
using Zensatec.Entity;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        public async void LoginWithQQ()
        {
            await LoginWithOAuthAsync(OAuthType.QQ);
        }

        public async void LoginWithWeibo()
        {
            await LoginWithOAuthAsync(OAuthType.Weibo);
        }

        private async Task LoginWithOAuthAsync(OAuthType oauthType)
        {
            // Unsupported types end the attempt without any login call.
            if (!oauthType.IsLoginSupported())
            {
                return;
            }
            var tsk = UserManager.TryLogin();
            await tsk;
        }

        public async Task InitializeLibrary()
        {
            // The first element is the executable path, so it is dropped; the count check keeps
            // RemoveAt from failing on an empty list.
            var args = Environment.GetCommandLineArgs().ToList();
            if (args.Count > 0)
                args.RemoveAt(0);

            // Arguments carrying the switch prefix belong to the main window and are removed, so
            // only the remaining arguments reach LoadEvent as files to open.
            args.RemoveAll(arg => arg.StartsWith(Resources2.StringResources.GetString(21186)));

            // Homepage refreshing stays off while LoadEvent opens the files, and is re-enabled
            // afterwards.
            if (args.Any())
                DisableHomepageRefreshing = true;

            // Not awaited here, so login overlaps LibraryManager.Initialize.
            Task loginTask = UserManager.TryLogin();

            await LibraryManager.Initialize();

            await new LoadEvent(args.ToArray()).Invoke(null);
            DisableHomepageRefreshing = false;

            // Queued commands run only after the login attempt has finished.
            await Task.WhenAll(loginTask);
            await CheckOfflineComment();
            await CommandManager.RunCommands(null);
        }
    }
}
