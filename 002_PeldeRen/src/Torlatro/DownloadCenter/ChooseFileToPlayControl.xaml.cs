/*
 * Lets the user pick one file to play. The caller passes in the items and a close callback, then
 * reads SelectedFile after the callback runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// ChooseFileToPlayControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseFileToPlayControl : UserControl
    {
        public ChooseFileToPlayControl(System.Collections.IEnumerable filesInfos,Action closeAction)
        {
            InitializeComponent();
            FileListBox.ItemsSource = filesInfos;
            _closeAction = closeAction;
        }

        private readonly Action _closeAction;

        public object SelectedFile { get; set; }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag is the chosen item, so each row's button must carry its
            // item in Tag. SelectedFile is set before the callback runs.
            SelectedFile = (sender as Button).Tag;
            _closeAction();
        }
    }
}
