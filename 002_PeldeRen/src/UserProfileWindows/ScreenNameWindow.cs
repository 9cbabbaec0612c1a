/*
 * Lets the user edit a screen name. The constructor prefills the text box, and the confirm handler
 * checks the text and sends it to the injected user manager. While that call runs, a busy ring
 * shows and the window is disabled. If the call succeeds, the name is stored in ScreenName and the
 * window closes; otherwise a message box is shown.
 */
namespace UserProfileWindows
{
    using System;
    using System.Windows;
    using Torlatro.EventService;
    using Torlatro.EventService.Event;

    internal partial class ScreenNameWindow : Torlatro.Injection.ModernUI.InjectedWindow
    {
        private string screenName;
        /// <summary>
        /// Set through the injected UserManager property; ConfirmButton_Click uses it without a
        /// null check, so it must be set before confirming.
        /// </summary>
        private Zensatec.ClientModel.IUserManager userManager;

        public string ScreenName
        {
            get
            {
                return screenName;
            }
            set
            {
                screenName = value;
            }
        }

        [Torlatro.Injection.InjectAttribute]
        public Zensatec.ClientModel.IUserManager UserManager
        {
            get
            {
                return userManager;
            }
            set
            {
                userManager = value;
            }
        }

        public ScreenNameWindow(string screenName)
        {
            InitializeComponent();
            // The argument only fills the box; the ScreenName property stays unset until an update
            // succeeds.
            ScreenNameTextBox.Text = screenName;
            ScreenNameTextBox.Focus();
        }

        private void SetBusy(bool busy)
        {
            Ring.Visibility = busy ? Visibility.Visible : Visibility.Hidden;
            // Disabling the whole window blocks a second confirm while a request is pending.
            IsEnabled = !busy;
        }

        private async void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only text is rejected before the user manager is called.
            if (string.IsNullOrWhiteSpace(ScreenNameTextBox.Text))
            {
                await new MessageBoxEvent(Resources2.StringResources.GetString(99242), "", MessageBoxButton.OK).Invoke(null);
                return;
            }

            try
            {
                SetBusy(true);
                bool updated = await UserManager.UpdateUserScreenName(ScreenNameTextBox.Text);
                // Busy state is cleared before checking the result, so after a false result the
                // window is usable for another try.
                SetBusy(false);
                if (updated)
                {
                    ScreenName = ScreenNameTextBox.Text;
                    Close();
                }
                else
                {
                    await new MessageBoxEvent(Resources2.StringResources.GetString(91960), "", MessageBoxButton.OK).Invoke(null);
                }
            }
            catch (Exception ex)
            {
                // An exception from the update also clears the busy state before its message is
                // shown.
                SetBusy(false);
                await new MessageBoxEvent(ex.Message, "", MessageBoxButton.OK).Invoke(null);
            }
        }
    }
}
