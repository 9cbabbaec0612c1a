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

    public class LoadLocalCommentWindow : Torlatro.Injection.ModernUI.InjectedModernWindow, IComponentConnector
    {
        internal TextBlock CountTextBlock;
        internal ListView DmItemListView;
        internal TextBox ShiftTextBox;
        internal CheckBox NextCheckBox;
        internal Button ConfirmButton;
        internal Button CloseButton;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoadLocalCommentWindow(LoadLocalCommentParams p) 
        {
            this.InitializeComponent();
            this._params = p;
            CountTextBlock.Text = string.Format("文件中有{1}条弹幕", Path.GetFileName(p.FilePath), p.DmItems.Count);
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
            this._params.FollowResult = this.NextCheckBox.IsChecked.GetValueOrDefault();
            this._params.Result = false;
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            this._params.FollowResult = this.NextCheckBox.IsChecked.GetValueOrDefault();
            this._params.Result = true;
            if (float.TryParse(this.ShiftTextBox.Text, out float value))
            {
                this._params.DmGroup.Shift = value;
                this._params.Shift = value;
            }
            this.Close();
        }

        [DebuggerNonUserCode]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/PeldeRen.Client;component/appwindow/loadlocalcommentwindow.xaml", System.UriKind.Relative));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.CountTextBlock = (TextBlock) target;
                    break;
                case 2:
                    this.DmItemListView = (ListView) target;
                    break;
                case 3:
                    this.ShiftTextBox = (TextBox) target;
                    break;
                case 4:
                    this.NextCheckBox = (CheckBox) target;
                    break;
                case 5:
                    this.ConfirmButton = (Button) target;
                    this.ConfirmButton.Click += new RoutedEventHandler(this.ConfirmButton_Click);
                    break;
                case 6:
                    this.CloseButton = (Button) target;
                    this.CloseButton.Click += new RoutedEventHandler(this.CloseButton_Click);
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }

        private readonly LoadLocalCommentParams _params;
    }
}

#pragma warning restore CS1591
