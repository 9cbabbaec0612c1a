/*
 * Previews comments loaded from a local file and records the user's choice in the shared
 * LoadLocalCommentParams. The constructor shows the item count and the items sorted by time, and
 * reveals the follow-up checkbox when NextCount is positive. Either button writes the checkbox
 * state and a Result flag back, and confirming may also apply a parsed time shift before the
 * window closes.
 */
#pragma warning disable CS1591

namespace PeldeRen.Client.AppWindow
{
    using Torlatro.DmEngine;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class LoadLocalCommentWindow : Torlatro.Injection.ModernUI.InjectedModernWindow
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoadLocalCommentWindow(LoadLocalCommentParams p) 
        {
            this.InitializeComponent();
            this._params = p;
            CountTextBlock.Text = string.Format("文件中有{1}条弹幕", Path.GetFileName(p.FilePath), p.DmItems.Count);
            // OrderBy returns a sorted sequence for binding and leaves the caller's list in its
            // original order.
            DmItemListView.ItemsSource = p.DmItems.OrderBy(di => di.Time);
            if (p.NextCount > 0)
            {
                NextCheckBox.Visibility = System.Windows.Visibility.Visible;
                NextCheckBox.Content = string.Format("同时更新接下来的{0}集", p.NextCount);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling still records the checkbox state, so the caller sees FollowResult even
            // when Result is false.
            this._params.FollowResult = this.NextCheckBox.IsChecked.GetValueOrDefault();
            this._params.Result = false;
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            this._params.FollowResult = this.NextCheckBox.IsChecked.GetValueOrDefault();
            this._params.Result = true;
            // Parsing uses the current culture. Text such as "1.5" sets both shifts to 1.5, while
            // unparsable text leaves them unchanged and still confirms.
            if (float.TryParse(this.ShiftTextBox.Text, out float value))
            {
                this._params.DmGroup.Shift = value;
                this._params.Shift = value;
            }
            this.Close();
        }

        private readonly LoadLocalCommentParams _params;
    }
}

#pragma warning restore CS1591
