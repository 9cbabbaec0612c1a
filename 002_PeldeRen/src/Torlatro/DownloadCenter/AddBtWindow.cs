/*
 * Code-behind for a dialog that adds a torrent task; its state lives in the view model it
 * receives, which it also uses as the data context. The view model gets the window's Close method,
 * so either side can end the dialog. Confirm waits for validation before recording Ok, cancel
 * records Cancel, and the help and menu handlers pass their work to the view model or a message
 * box.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Media;
using System.Security.Cryptography;
using Microsoft.Win32;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.ModernUI.Presentation;
using Nancy;
using Nancy.Security;
using Nancy.TinyIoc;
using Nancy.Json;
using QRCoder;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.Configuration;

namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// AddBtWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddBtWindow
    {
        readonly AddBtWindowViewModel viewModel;
        public AddBtWindow(AddBtWindowViewModel vm)
        {
            InitializeComponent();

            viewModel = vm;
            // Closing the window by its frame adds nothing: only the buttons record another result.
            viewModel.DialogResult = AddBtWindowDialogResult.Cancel;
            this.DataContext = vm;
            // Lets the view model close this window without holding a reference to it.
            viewModel.CloseAction = this.Close;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // If validation fails, the window stays open and DialogResult keeps its current value.
            if (await viewModel.Validate())
            {
                // Outside single-torrent mode, IsCheckAll is set to true before confirming.
                if (!viewModel.SingleTorrentMode)
                    viewModel.IsCheckAll = true;
                viewModel.DialogResult = AddBtWindowDialogResult.Ok;
                this.Close();
            }
        }
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DialogResult = AddBtWindowDialogResult.Cancel;
            this.Close();
        }

        private void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            // The help text comes from the client's resources and is shown with only an OK button.
            new MessageBoxEvent(PeldeRen.Client.Properties.Resources.AddBtHelp, "帮助", MessageBoxButton.OK).Invoke(null);
        }

        private void MenuBtnItem_Remote_Click(object sender, RoutedEventArgs e)
        {
            viewModel.OpenExternalTool();
        }
        private async void MenuBtnItem_CreateRemoteTask_Click(object sender, RoutedEventArgs e)
        {
            await viewModel.CreateRemoteTask();
        }
        /// <summary>
        /// The sender must be a Button with a ContextMenu; otherwise the cast or the property
        /// access throws.
        /// </summary>
        private void MenuBtnItem_External_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).ContextMenu.IsOpen = true;
        }
    }
}
