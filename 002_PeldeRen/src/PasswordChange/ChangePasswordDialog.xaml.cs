/*
 * Checks three password fields in a window, then asks the injected user manager to change the
 * password and reports each outcome through a message box event. The confirm handler runs the
 * local checks first and only calls the manager when all pass. SetBusy shows the progress ring and
 * disables the window while the call is pending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.ClientModel;

namespace PasswordChange
{
    internal partial class ChangePasswordWindow : InjectedWindow
    {

        /// <summary>
        /// Filled in by injection, so it must be set before the confirm button is used.
        /// </summary>
        [Inject]
        public IUserManager UserManager { get; set; }

        public ChangePasswordWindow()
        {
            InitializeComponent();
            OldPasswordBox.Focus();
        }

        private async void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: no blank old or new password, new entries must match, new must
            // differ from old.
            if (string.IsNullOrWhiteSpace(OldPasswordBox.Password) || string.IsNullOrWhiteSpace(NewPasswordBox.Password))
            {
                await EventBaseExtension.Invoke( new MessageBoxEvent("密码不能为空", "", MessageBoxButton.OK));
                return;
            }
            if (NewPasswordBox.Password != NewPassword2Box.Password)
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("两次输入的新密码不一致", "", MessageBoxButton.OK));
                return;
            }
            if (OldPasswordBox.Password == NewPasswordBox.Password)
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("新密码不能与原密码相同", "", MessageBoxButton.OK));
                return;
            }
            try
            {
                SetBusy(true);
                var succeeded = await UserManager.UpdateUserPassword(OldPasswordBox.Password, NewPasswordBox.Password);
                // Busy is cleared before any message box is raised.
                SetBusy(false);
                if (succeeded)
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent("修改密码成功", "", MessageBoxButton.OK));
                    // The window stays open on failure so the user can retry.
                    Close();
                }
                else
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent("原密码错误", "", MessageBoxButton.OK));
                }
            }
            catch (Exception exception)
            {
                // Clears busy so an exception does not leave the window disabled.
                SetBusy(false);
                await EventBaseExtension.Invoke(new MessageBoxEvent(exception.Message, "", MessageBoxButton.OK));
            }
        }

        private void SetBusy(bool busy)
        {
            Ring.Visibility = busy ? Visibility.Visible : Visibility.Hidden;
            // Disabling the whole window blocks repeat clicks during the call.
            IsEnabled = !busy;
        }
    }
}
