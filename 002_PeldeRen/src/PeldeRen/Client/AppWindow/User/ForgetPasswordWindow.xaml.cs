/*
 * Sends two account-recovery requests from one window: a password reset that needs an account
 * number and an email, and an account lookup that needs only an email. Each click handler checks
 * its text boxes with regular expressions and shows a MessageBoxEvent, then returns early on bad
 * input. Otherwise it shows the progress rings and disables the window, then awaits the injected
 * UserManager. It reports the result and closes the window on success. ChangeRingVisibility is the
 * shared switch for the rings and the window's enabled state, and each handler turns it back off
 * on every path that leaves the window open.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Torlatro.Injection;
using Zensatec.ClientModel;
using Zensatec.Entity.Model;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Log;

namespace PeldeRen.Client.AppWindow.User
{
    /// <summary>
    /// ForgetPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPasswordWindow
    {
        /// <summary>
        /// 注入模块：用户管理
        /// </summary>
        [Inject]
        public IUserManager UserManager { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ForgetPasswordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the password reset: the account and email must both pass their patterns before
        /// UserManager.ResetPassword is called.
        /// </summary>
        private async void Button_OnClick(object sender, RoutedEventArgs e)
        {
            Logger.Info("点击：按钮");
            // The account must be digits only with no leading zero, so "12345" passes while
            // "0123", "12a" and an empty box are rejected.
            if (!Regex.IsMatch(UserNameTextBox.Text, @"^([1-9][0-9]*)$",
                RegexOptions.IgnoreCase))
            {
                await
                    EventBaseExtension.Invoke(new MessageBoxEvent("账号输入错误", "", MessageBoxButton.OK));
                return;
            }
            if (!Regex.IsMatch(EmailTextBox.Text,
                @"^[a-z\d]+(\.[a-z\d]+)*@([\da-z](-[\da-z])?)+(\.{1,2}[a-z]+)+$",
                RegexOptions.IgnoreCase))
            {
                await
                    EventBaseExtension.Invoke(new MessageBoxEvent("电子邮箱格式错误", "", MessageBoxButton.OK));
                return;
            }

            // Disabling the whole window while the request is pending stops a second click from
            // sending a duplicate request.
            ChangeRingVisibility(true);
            try
            {
                var resultFromServer = await
                    UserManager.ResetPassword(UserNameTextBox.Text, EmailTextBox.Text);
                if (!resultFromServer.success)
                {
                    Logger.Info(resultFromServer.errorMessage);
                    await
                        EventBaseExtension.Invoke(new MessageBoxEvent("重置密码邮件发送失败", "无法连接登录服务器",
                            MessageBoxButton.OK));
                }
                else
                {
                    await
                        EventBaseExtension.Invoke(new MessageBoxEvent("已发送密码重置邮件", "无法连接登录服务器",
                            MessageBoxButton.OK));
                    // Closing on success skips ChangeRingVisibility(false), so only the failure
                    // branch reaches the reset below.
                    Close();
                    return;
                }
                ChangeRingVisibility(false);
            }
            catch (Exception exception)
            {
                // Any exception from the call, including a NullReferenceException if UserManager
                // was never injected, lands here and is reported as a failed send.
                Logger.Warning(exception, "无法联系登录服务器", "ForgetPasswordWindow");
                await
                    EventBaseExtension.Invoke(new MessageBoxEvent("重置密码邮件发送失败", "无法连接登录服务器",
                        MessageBoxButton.OK));
                ChangeRingVisibility(false);
            }
        }

        /// <summary>
        /// Shows both rings and disables the window when status is true; false hides them and
        /// re-enables input.
        /// </summary>
        void ChangeRingVisibility(bool status)
        {
            Ring.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            FindMyIdRing.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            IsEnabled = !status;
        }

        /// <summary>
        /// Same flow as the reset handler, but it validates only the lookup email and calls
        /// UserManager.FindMyId.
        /// </summary>
        private async void ConfirmFindMyIdButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.Info("点击：按钮(找回账户)");
            if (!Regex.IsMatch(FindMyIdEmailTextBox.Text,
                @"^[a-z\d]+(\.[a-z\d]+)*@([\da-z](-[\da-z])?)+(\.{1,2}[a-z]+)+$",
                RegexOptions.IgnoreCase))
            {
                await
                    EventBaseExtension.Invoke(new MessageBoxEvent("电子邮箱格式错误", "", MessageBoxButton.OK));
                return;
            }

            ChangeRingVisibility(true);
            try
            {
                var resultFromServer = await
                    UserManager.FindMyId(FindMyIdEmailTextBox.Text);
                if (!resultFromServer.success)
                {
                    Logger.Info(resultFromServer.errorMessage);
                    await
                        EventBaseExtension.Invoke(new MessageBoxEvent("查找账户失败", "无法连接登录服务器",
                            MessageBoxButton.OK));
                }
                else
                {
                    await
                        EventBaseExtension.Invoke(new MessageBoxEvent("输入邮箱存在账户，账户已发送至邮箱", "无法连接登录服务器",
                            MessageBoxButton.OK));
                    Close();
                    return;
                }
                ChangeRingVisibility(false);
            }
            catch (Exception exception)
            {
                Logger.Warning(exception, "无法联系登录服务器", "ForgetPasswordWindow");
                await
                    EventBaseExtension.Invoke(new MessageBoxEvent("查找账户失败", "无法连接登录服务器",
                        MessageBoxButton.OK));
                ChangeRingVisibility(false);
            }
        }

        /// <summary>
        /// Closes the window without sending any request.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
