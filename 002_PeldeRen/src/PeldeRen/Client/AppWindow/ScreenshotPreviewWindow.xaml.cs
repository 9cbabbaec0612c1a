/*
 * Previews a screenshot file in a window. The constructor loads the image and reveals the copy
 * button only when the file exists. The button handlers copy the loaded image to the clipboard and
 * confirm through the event service, close the window, or open the screenshot storage settings in
 * a modal dialog. Releasing the mouse on the window hands the file to the system to open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using PeldeRen.Client.Pages.Settings;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using System.Diagnostics;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// ScreenshotPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenshotPreviewWindow : ModernWindow
    {
        /// <summary>
        /// Set once in the constructor and read later by the mouse-up handler.
        /// </summary>
        private readonly string _imagePath;

        public ScreenshotPreviewWindow(string imagePath)
        {
            InitializeComponent();
            _imagePath = imagePath;
            // 验证文件是否存在
            if (File.Exists(_imagePath))
            {
                // 加载图片
                PreviewImage.Source = new BitmapImage(new Uri(_imagePath));

                CopyToClipboardButton.Visibility = Visibility.Visible;
            }
        }

        private async void CopyToClipboardButton_Click(object sender, RoutedEventArgs e)
        {
            var image = PreviewImage.Source as BitmapImage;
            // The source is null when the constructor found no file, so nothing is copied or
            // confirmed.
            if (image != null)
            {
                // 复制图片
                Clipboard.SetImage(image);
                await EventBaseExtension.Invoke(new MessageBoxEvent("成功", "图片已复制到剪贴板", MessageBoxButton.OK), null);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ScreenshotPreviewWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_imagePath))
            {
                // Checked again because the file may have been moved or deleted after the window
                // opened.
                if (File.Exists(_imagePath))
                {
                    // 使用默认程序打开文件
                    Process.Start(_imagePath);
                }
            }

        }
        private void OpenSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The settings page is created lazily by the factory and shown modally, so this
            // handler waits until the dialog closes.
            WindowExtensions.ShowDialogEx(
                new ModernContainers.HostWindow(() => new PeldeRen.Client.Pages.Settings.SaveScreen(),
                    "截图存储设置"));
        }
    }
}
