/*
 * Lets the user either register a new main account or log in to an existing one, and in both cases
 * relates the old user id and token carried by the RegisterRequiredEvent to that account through
 * the injected user manager. The event object also carries the result back: it is marked
 * unsuccessful on construction, and a successful response fills in the new user id and JWT token,
 * marks it successful and closes the window. Each button checks its inputs first, shows the first
 * failing check in a message box and stops there.
 */
namespace Account.Views
{
    using Zensatec.ClientModel;
    using Zensatec.Entity.ServiceEntity;
    using Torlatro.EventService;
    using Torlatro.EventService.Event;
    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;

    internal partial class AccountWindow : InjectedModernWindow
    {
        private readonly RegisterRequiredEvent requiredEvent;

        public AccountWindow(RegisterRequiredEvent requiredEvent)
        {
            // Fills the [Inject] properties, including UserManager, before any click handler can
            // use them.
            this.Inject();
            this.requiredEvent = requiredEvent;
            // Reset so that closing the window without finishing either action leaves the event
            // reported as unsuccessful.
            this.requiredEvent.Success = false;
            InitializeComponent();
        }

        [Inject]
        public IUserManager UserManager { get; set; }

        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // The user name must start with a letter, followed by up to 19 letters, digits,
            // underscores, hyphens or dots, so 1 to 20 characters in all; for example "a.b" passes
            // and "1ab" fails, and IgnoreCase admits upper-case letters.
            if (!Regex.IsMatch(this.UserNameTextBox.Text, "^[a-z][a-z0-9_\\-\\.]{0,19}$", RegexOptions.IgnoreCase))
            {
                await new MessageBoxEvent("用户名不可用(20位以内字母、数字、下划线、中划线)", "", MessageBoxButton.OK).Invoke(null);
            }
            else if (this.PasswordTextBox.Password.Length < 5 || this.PasswordTextBox.Password.Length > 20)
            {
                await new MessageBoxEvent("密码长度需为5到20位", "", MessageBoxButton.OK).Invoke(null);
            }
            else if (string.IsNullOrWhiteSpace(this.ScreenNameTextBox.Text))
            {
                await new MessageBoxEvent("显示昵称不可为空", "", MessageBoxButton.OK).Invoke(null);
            }
            else if (!Regex.IsMatch(this.EmailTextBox.Text, "^[-._a-zA-Z0-9]+@([-_a-zA-Z0-9]+\\.)+[a-zA-Z]{2,}$", RegexOptions.IgnoreCase))
            {
                await new MessageBoxEvent("邮箱格式错误", "", MessageBoxButton.OK).Invoke(null);
            }
            else
            {
                this.SetBusy(0, true);
                RegisterResponse response = await this.UserManager.RegisterMainUserAndRelate(this.UserNameTextBox.Text, this.PasswordTextBox.Password, this.EmailTextBox.Text, this.ScreenNameTextBox.Text, this.requiredEvent.OldUserId, this.requiredEvent.OldToken);
                this.SetBusy(0, false);
                if (response.Success)
                {
                    this.requiredEvent.NewUserId = response.UserId;
                    this.requiredEvent.NewJwtToken = response.JwtToken;
                    this.requiredEvent.Success = true;
                    base.Close();
                }
                else
                {
                    await new MessageBoxEvent(response.ErrorMessage, "注册失败", MessageBoxButton.OK).Invoke(null);
                }
            }
        }

        /// <summary>
        /// Panel 0 shows the register spinner and panel 1 the login spinner; any other value only
        /// toggles IsEnabled.
        /// </summary>
        private void SetBusy(int panel, bool busy)
        {
            if (panel == 0)
            {
                this.RegisterRing.Visibility = busy ? Visibility.Visible : Visibility.Hidden;
            }
            else if (panel == 1)
            {
                this.LoginRing.Visibility = busy ? Visibility.Visible : Visibility.Hidden;
            }
            // Disabling the whole window while a request runs keeps either button from being
            // pressed again until the response arrives.
            base.IsEnabled = !busy;
        }

        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.LoginUserNameTextBox.Text))
            {
                await new MessageBoxEvent("用户名不可为空", "", MessageBoxButton.OK).Invoke(null);
            }
            else if (string.IsNullOrWhiteSpace(this.LoginPasswordTextBox.Password))
            {
                await new MessageBoxEvent("密码不可为空", "", MessageBoxButton.OK).Invoke(null);
            }
            else
            {
                this.SetBusy(1, true);
                // Login only checks that the fields are not blank, so wrong credentials are
                // reported by the failed response's ErrorMessage.
                RegisterResponse response = await this.UserManager.RelateUserToMainUser(this.requiredEvent.OldUserId, this.requiredEvent.OldToken, this.LoginUserNameTextBox.Text, this.LoginPasswordTextBox.Password);
                this.SetBusy(1, false);
                if (response.Success)
                {
                    this.requiredEvent.NewUserId = response.UserId;
                    this.requiredEvent.NewJwtToken = response.JwtToken;
                    this.requiredEvent.Success = true;
                    base.Close();
                }
                else
                {
                    await new MessageBoxEvent(response.ErrorMessage, "注册失败", MessageBoxButton.OK).Invoke(null);
                }
            }
        }

        private void AccountWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Prefills the register form's screen name from the event, so the current name is kept
            // unless the user edits it.
            this.ScreenNameTextBox.Text = this.requiredEvent.CurrentScreenName;
            this.UserNameTextBox.Focus();
        }
    }
}
