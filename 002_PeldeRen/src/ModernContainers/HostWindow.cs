#pragma warning disable CS1591

namespace ModernContainers
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    internal class HostWindow : ModernWindow, IComponentConnector
    {
        internal object ContainerGrid;
        internal object CloseButton;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HostWindow(Func<System.Windows.Controls.Control> createContent, string title = "") 
        {
            this.InitializeComponent();
            System.Windows.Controls.Control control = createContent.Invoke();
            ((Panel) this.ContainerGrid).Children.Add(control);
            this.Title = title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object sender, RoutedEventArgs e) 
        {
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/PeldeRen.Client;component/cHVLfT7LNRwy1deGDpy/LoadLargeFileFromUrlWindow.xaml", System.UriKind.Relative));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target) 
        {
            switch (connectionId)
            {
                case 1:
                    this.ContainerGrid = (Grid) target;
                    break;
                case 2:
                    this.CloseButton = (Button) target;
                    ((Button) this.CloseButton).Click += new RoutedEventHandler(this.CloseButton_Click);
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
    }
}

#pragma warning restore CS1591
