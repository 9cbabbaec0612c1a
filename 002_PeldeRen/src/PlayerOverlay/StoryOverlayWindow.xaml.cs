/*
 * Code-behind for an overlay window with a slider that sets the time shift of the playing
 * comments. The slider starts at the negated shift time of the injected story. Each slider change
 * is negated back and published as an event.
 */
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.Player;
using System;
using System.CodeDom.Compiler;
using System.Resources;
using System.Windows;
using Torlatro.EventService;

namespace PlayerOverlay
{
    /// <summary>
    /// StoryOverlayWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class StoryOverlayWindow : InjectedModernWindow
    {
        private IStory story;
        [Inject]
        public IStory Story
        {
            get
            {
                return this.story;
            }
            set
            {
                this.story = value;
            }
        }

        public StoryOverlayWindow()
        {
            InitializeComponent();

            this.Slider.Value = -this.Story.ShiftTime;
        }

        private async void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider shows the shift with its sign reversed, so moving it to 1.5 publishes
            // -1.5 as the shifted time.
            float shiftTime = (float)(0 - this.Slider.Value);
            await Torlatro.EventService.EventHub.Enqueue("/TvApp/SetCurrentPlayingDanmakuShiftedTime", shiftTime);
        }
    }
}
