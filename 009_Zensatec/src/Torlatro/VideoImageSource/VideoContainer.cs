using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Declarations;
using Image = System.Windows.Controls.Image;

namespace Torlatro.VideoImageSource
{
    /// <summary>
    /// Shows the frames of an nVLC memory renderer, scaled to keep the video's aspect ratio.
    /// </summary>
    public class VideoContainer : Grid
    {
        private readonly Image _image = new Image { Stretch = Stretch.Fill };
        private IMemoryRenderer _renderer;
        private double _aspectRatio = 1.333;

        public VideoContainer()
        {
            Children.Add(_image);
            CompositionTarget.Rendering += OnRendering;
        }

        public IMemoryRenderer Renderer
        {
            set { _renderer = value; }
        }

        /// <summary>
        /// A NaN ratio (video size still unknown) keeps the last one.
        /// </summary>
        public double AspectRatio
        {
            set
            {
                if (!double.IsNaN(value) && !double.IsInfinity(value))
                    _aspectRatio = value;
            }
        }

        private void OnRendering(object sender, EventArgs e)
        {
            if (_renderer == null)
                return;

            using (var frame = _renderer.CurrentFrame)
            {
                var data = frame.LockBits(new System.Drawing.Rectangle(0, 0, frame.Width, frame.Height),
                    ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                try
                {
                    _image.Source = BitmapSource.Create(frame.Width, frame.Height, 96, 96, PixelFormats.Bgr32, null,
                        data.Scan0, data.Stride * frame.Height, data.Stride);
                }
                finally
                {
                    frame.UnlockBits(data);
                }
            }
        }

        public void UpdateRenderSize(SizeChangedInfo sizeInfo)
        {
            OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            var containerRatio = ActualWidth / ActualHeight;
            if (Math.Abs(_aspectRatio - containerRatio) < 0.01)
            {
                _image.Width = ActualWidth;
                _image.Height = ActualHeight;
            }
            else if (_aspectRatio > containerRatio)
            {
                _image.Width = ActualWidth;
                _image.Height = (int)(ActualWidth / _aspectRatio);
            }
            else
            {
                _image.Height = ActualHeight;
                _image.Width = (int)(ActualHeight * _aspectRatio);
            }
        }

        /// <summary>
        /// Stops pulling frames; with clearImage the last frame is removed too.
        /// </summary>
        public void Release(bool clearImage)
        {
            CompositionTarget.Rendering -= OnRendering;
            _renderer = null;
            if (clearImage)
                _image.Source = null;
        }
    }
}
