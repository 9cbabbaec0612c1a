#pragma warning disable 1591

namespace PeldeRen.Client.Pages.Applets {
    
    
    /// <summary>
    /// 播放速度面板
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class PlaybackRateApplet : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/PeldeRen.Client;component/pages/applets/playbackrateapplet.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Client\Pages\Applets\PlaybackRateApplet.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 12 "..\..\..\..\Client\Pages\Applets\PlaybackRateApplet.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnPlaybackRateButtonClick);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 13 "..\..\..\..\Client\Pages\Applets\PlaybackRateApplet.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnPlaybackRateButtonClick);
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 14 "..\..\..\..\Client\Pages\Applets\PlaybackRateApplet.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnPlaybackRateButtonClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
