using System.Windows;
using FirstFloor.ModernUI;
using PasswordChange;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using UserProfileWindows;
using Zensatec.ClientModel;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// The page behind the title bar's user link: the account, favourites and play history. The
    /// signed-in name comes from the main window's view model, which the frame hands down.
    /// </summary>
    public partial class UserSettings : InjectedUserControl
    {
        [Inject]
        public IUserManager UserManager { get; set; }

        public UserSettings()
        {
            InitializeComponent();
        }

        private async void ScreenNameButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new ScreenNameWindow(UserManager.Status.ScreenName);
            window.ShowDialogEx();
            // ScreenName is set only after the service accepted the new name.
            if (window.ScreenName == null)
                return;
            UserManager.Status.ScreenName = window.ScreenName;
            await EventHub.Enqueue(EventHubEvents.UserNameChanged, window.ScreenName);
        }

        private void PasswordButton_Click(object sender, RoutedEventArgs e)
        {
            new ChangePasswordWindow().ShowDialogEx();
        }

        private void LogOffButton_Click(object sender, RoutedEventArgs e)
        {
            // The status change clears the name in the title bar.
            UserManager.LogOff();
        }
    }
}
