/*
 * A login window that prefills the saved account name, checks that the name and password are not
 * blank, and asks the injected user manager to log in. A blank result string means success: the
 * name is then saved to the global user config and the window closes. Any other string is shown as
 * the failure reason. Register and reset-password buttons open modal windows; the reset window
 * hides this one while it is open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using App.Registration;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.Client.AppWindow.User;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.ClientModel;
using Torlatro.EventService;

namespace Client.Login
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class LoginWindow : InjectedModernWindow
    {
        #region 属性

        /// <summary>
        /// Used only by LoginButton_Click for the login attempt.
        /// </summary>
        [Inject] public IUserManager UserManager { get; set; }

        #endregion 属性

        #region 构造函数

        public LoginWindow()
        {
            InitializeComponent();
            // This value is written back by LoginButton_Click after each successful login.
            LoginUserNameTextBox.Text = GlobalConfig.User.Config.DefaultUserName;

            // Focus the field the user must fill next: the name box when no name is saved,
            // otherwise the password box.
            if (string.IsNullOrWhiteSpace(LoginUserNameTextBox.Text))
                LoginUserNameTextBox.Focus();
            else
                LoginPasswordTextBox.Focus();
        }

        #endregion 构造函数

        #region 函数

        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Both checks return before any state changes, so a blank field only produces a
            // message box.
            if (string.IsNullOrWhiteSpace(LoginUserNameTextBox.Text))
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("账号名不能为空", "", MessageBoxButton.OK), null);
                return;
            }

            if (string.IsNullOrWhiteSpace(LoginPasswordTextBox.Password))
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("登录密码不能为空", "", MessageBoxButton.OK), null);
                return;
            }

            // The window stays disabled while the login call is awaited, so a second click or
            // Enter cannot start another attempt.
            SetLoginState(true);
            var message = await UserManager.TryLoginMainUser(LoginUserNameTextBox.Text, LoginPasswordTextBox.Password);
            SetLoginState(false);
            // A null or whitespace message counts as success; any other text is the failure
            // reason.
            if (!string.IsNullOrWhiteSpace(message))
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("登录失败:" + message, "登录失败", MessageBoxButton.OK), null);
                return;
            }
            else
            {
                GlobalConfig.User.Config.DefaultUserName = LoginUserNameTextBox.Text;
                GlobalConfig.User.Save();
            }

            Close();
        }

        /// <summary>
        /// true shows the ring and disables the window; false reverses both.
        /// </summary>
        private void SetLoginState(bool state)
        {
            LoginRing.Visibility = state ? Visibility.Visible : Visibility.Collapsed;
            IsEnabled = !state;
        }

        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            var regWind = new RegisterWindow();
            regWind.ShowDialog();
            // This is read after ShowDialog returns; a null or unsuccessful response shows
            // nothing.
            var response = regWind.GetLoginResponse();
            if (response != null && response.success)
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent(PeldeRen.Client.Properties.Resources.RegisterSuccessMessage, PeldeRen.Client.Properties.Resources.RegisterSuccessTitle, MessageBoxButton.OK), null);
            }
        }

        private void LoginPasswordTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box runs the same handler; because it is async void, it is
                // not awaited here.
                LoginButton_Click(sender, e);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ResetPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // This window is hidden while the reset dialog is modal, and shown again once that
            // dialog closes.
            Hide();
            var forgetPasswordWindow = new ForgetPasswordWindow();
            forgetPasswordWindow.ShowDialog();
            Show();
        }

        #endregion 函数
    }
}
