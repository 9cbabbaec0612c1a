/*
 * Runs a WPF registration dialog. The register button checks, in order, the user name, the
 * password length, the repeated password, the nickname and the email. At the first failure it
 * shows a message box, focuses that field and stops. Only when every check passes does it lock the
 * window and call the injected user manager's RegisterMainUser. On success it stores the response
 * and closes; on a failure or exception it shows a message and unlocks. Callers read the stored
 * response through GetLoginResponse, which returns null unless registration succeeded.
 */
using FirstFloor.ModernUI.Windows;
using Torlatro.Log;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Zensatec.Entity.Model;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.EventService;

namespace App.Registration
{
    /// <summary>
    /// Register.xaml 的交互逻辑
    /// </summary>
    internal partial class RegisterWindow : InjectedModernWindow
    {
        [Inject]
        public Zensatec.ClientModel.IUserManager UserManager { get; set; }

        /// <summary>
        /// Stays null until a successful registration, so cancelling or failed attempts leave it
        /// null.
        /// </summary>
        LoginResponse loginResponse;

        public LoginResponse GetLoginResponse()
        {
            return loginResponse;
        }
        void SetLoginResponse(LoginResponse response)
        {
            this.loginResponse = response;
        }

        public RegisterWindow()
        {
            InitializeComponent();
            this.UserNameTextBox.Focus();
        }

        void SetBusy(bool busy)
        {
            // Disabling the whole window blocks a second click while the registration call is
            // awaited.
            LoginRing.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
            this.IsEnabled = !busy;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void RegisterButton_Click(object sender, RoutedEventArgs args)
        {
            // Allows letters, digits, underscore and Chinese characters, and the lookaheads reject
            // a leading or trailing underscore. For example "_bob" and "bob_" fail while "bo_b"
            // passes.
            if (!Regex.IsMatch(this.UserNameTextBox.Text, "^(?!_)(?!.*?_$)[a-zA-Z0-9_\u4e00-\u9fa5]+$", RegexOptions.IgnoreCase)) 
            {
                await new MessageBoxEvent("用户名只能为数字，字母，下划线，中文", "", MessageBoxButton.OK).Invoke(null);
                this.UserNameTextBox.Focus();
                return;
            }
            // Both bounds are inclusive, so 5 and 20 characters pass while 4 or 21 fail.
            if (this.PasswordTextBox.Password.Length < 5 || this.PasswordTextBox.Password.Length > 20)
            {
                await new MessageBoxEvent("密码的长度不可以小于5或大于20", "", MessageBoxButton.OK).Invoke(null);
                this.PasswordTextBox.Focus();
                return;
            }

            if (this.PasswordTextBox.Password != this.RepeatPasswordTextBox.Password)
            {

                await new MessageBoxEvent("密码和重复密码不相同", "", MessageBoxButton.OK).Invoke(null);
                // A mismatch focuses the first password box, not the repeat box.
                this.PasswordTextBox.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(this.ScreenNameTextBox.Text))
            {
                await new MessageBoxEvent("必须输入昵称", "", MessageBoxButton.OK).Invoke(null);
                this.ScreenNameTextBox.Focus();
                return;
            }

            if (!Regex.IsMatch(this.EmailTextBox.Text, @"\A(?:|(\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*))\z", RegexOptions.IgnoreCase))
            {
                await new MessageBoxEvent("电子邮件输入不正确", "", MessageBoxButton.OK).Invoke(null);
                this.EmailTextBox.Focus();
                return;
            }

            // Busy is set only after validation, so validation messages appear while the window
            // stays enabled.
            this.SetBusy(true);

            try
            {
                Zensatec.Entity.Model.LoginResponse result = await this.UserManager.RegisterMainUser(this.UserNameTextBox.Text, this.PasswordTextBox.Password, this.EmailTextBox.Text, this.ScreenNameTextBox.Text);
                if (result.success == true)
                {
                    this.SetLoginResponse(result);
                    this.Close();
                }
                else
                {
                    await new MessageBoxEvent(result.errorMessage,@"提示", MessageBoxButton.OK).Invoke(null);
                }

            }
            catch (Exception e)
            {
                Torlatro.Log.Logger.Warning(e, @"",@"软件出现异常。");
                await new MessageBoxEvent(@"出现了异常，请重新尝试。",@"提示", MessageBoxButton.OK).Invoke(null);
               
            }
            finally
            {
                // Runs on every path, including after Close on success, so the window is never
                // left disabled.
                this.SetBusy(false);
            }
        }
    }
}
