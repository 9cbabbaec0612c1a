/*
 * Hosts one image in a Grid and, on every render size change, resizes the image to the largest box
 * that fits the grid while keeping the stored video aspect ratio. The ratio starts at 1.333 and is
 * changed with SetAspectRatio; RaiseSizeChangedEvent reruns the sizing on demand, e.g. after a new
 * ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Meta.Vlc.Wpf;

namespace Zensatec.Player.VlcPlayer2
{
    /// <summary>
    /// 支持处理视频参数自动调整显示的容器，用于VLC内核
    /// 确保视频等比例放大缩小
    /// </summary>
    public class VideoContainerForVlcKernel2 : Grid
    {
        readonly ThreadSeparatedImage _image;
        private double _videoRatio;
        public VideoContainerForVlcKernel2(ThreadSeparatedImage image)
        {
            _image = image;
            _videoRatio = 1.333;
            Children.Add(_image);
        }

        public void SetAspectRatio(double ratio)
        {
            // A NaN ratio is ignored, so the previous ratio stays in effect.
            if (double.IsNaN(ratio)) return;
            _videoRatio = ratio;
        }
        public void RaiseSizeChangedEvent(SizeChangedInfo sizeInfo)
        {
            OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            var containerRatio = ActualWidth / ActualHeight;
            double width;
            double height;
            // A ratio within 0.01 of the grid's own lets the image fill the grid exactly.
            if (Math.Abs(_videoRatio - containerRatio) < 0.01)
            {
                width = ActualWidth;
                height = ActualHeight;
            }
            else if (_videoRatio > containerRatio)
            {
                // A wider video fills the width and shrinks the height, e.g. ratio 2.0 in a
                // 1600x900 grid gives 1600x800.
                width = ActualWidth;
                height = (int)(ActualWidth / _videoRatio);
            }
            else
            {
                height = ActualHeight;
                // A narrower video fills the height, e.g. ratio 1.333 in 1600x900 gives width
                // (int)1199.7 = 1199, truncated.
                width = (int)(ActualHeight * _videoRatio);
            }
            _image.Width = width;
            _image.Height = height;
        }
    }
}
