/*
 * Code-behind for the about settings view. It binds a fresh AboutViewModel, copies the stored
 * anonymous id into it when the view loads, and creates a new id only after the user answers Yes
 * to a confirmation dialog warning that earlier account data may be lost.
 */
using System.Windows;
using System.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;

namespace PeldeRen.Client.Pages.Settings {
    public partial class About : UserControl {
        private AboutViewModel AboutViewModel;
        public About() {
            InitializeComponent();
            AboutViewModel = new AboutViewModel();
            DataContext = AboutViewModel;
        }

        private async void Hyperlink_OnClick(object sender, RoutedEventArgs e) {
            var messageBoxEvent =
                new MessageBoxEvent("换号之后，你之前的账户数据会可能会丢失而且极有可能无法恢复。\n你确定需要修改身份标识吗？",
                    "身份变更确认",
                    MessageBoxButton.YesNo);
            // MessageBoxResult is read only after the awaited Invoke completes; any answer other
            // than Yes leaves the id unchanged.
            await messageBoxEvent.Invoke(null);

            if (messageBoxEvent.MessageBoxResult == MessageBoxResult.Yes) AboutViewModel.CreateNewAnonymousId();
        }

        private void About_OnLoaded(object sender, RoutedEventArgs e) {
            AboutViewModel.AnonymousId = Zensatec.Configuration.GlobalConfig.User.Config.AnonymousId;
        }
    }
}
