/*
 * A FrameworkElement that draws a MediaPlayer's current frame over its whole render size and sizes
 * itself to keep an aspect ratio within the space offered. Measure and arrange both go through
 * GetAutoDepAspectSize, so SetAspectRatio only has to invalidate arrange.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;

namespace Zensatec.Player.WmpPlayer
{
  public class WmpSurface : FrameworkElement
  {
    readonly MediaPlayer player;
    double aspectRatio;

    static WmpSurface()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(WmpSurface), new FrameworkPropertyMetadata(typeof(WmpSurface)));
    }

    public WmpSurface(MediaPlayer player)
    {
      this.player = player;
    }

    protected override void OnRender(DrawingContext dc)
    {
      base.OnRender(dc);
      // The video fills RenderSize, which arrange has already shaped to the chosen ratio.
      dc.DrawVideo(player, new Rect(new Point(), RenderSize));
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
      return GetAutoDepAspectSize(arrangeSize);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      return GetAutoDepAspectSize(availableSize);
    }

    public void SetAspectRatio(double ratio)
    {
      // The sign is dropped; zero means the video's natural ratio is used.
      aspectRatio = Math.Abs(ratio);
      InvalidateArrange();
    }

    private Size GetAutoDepAspectSize(Size availableSize)
    {
      Console.WriteLine(availableSize);
      Console.WriteLine(player.NaturalVideoWidth + "" + player.NaturalVideoHeight);
      var scale = this.aspectRatio;
      // Without an explicit ratio, width over height of the video is used, or about 16:9 when the
      // height is zero, e.g. before media opens.
      if (double.IsNaN(scale) || IsClose(scale))
      {
        if (IsClose(player.NaturalVideoHeight))
        {
          scale = 1.7777777;
        }
        else
        {
          scale = ((double)player.NaturalVideoWidth) / player.NaturalVideoHeight;
        }
      }
      var availableRatio = availableSize.Width / availableSize.Height;
      double width;
      double height;
      // Example: 1000x500 offered (ratio 2) with scale 1.7778 takes the last branch, height 500
      // and width (int)888.9 = 888; ratios within 0.01 fill the space exactly.
      if (Math.Abs(scale - availableRatio) < 0.01)
      {
        width = availableSize.Width;
        height = availableSize.Height;
      }
      else if (scale > availableRatio)
      {
        width = availableSize.Width;
        height = (int)(availableSize.Width / scale);
      }
      else
      {
        height = availableSize.Height;
        width = (int)(availableSize.Height * scale);
      }
      return new Size(width, height);
    }

    private static bool IsClose(double value)
    {
      // Treats magnitudes below a tiny threshold as zero.
      return Math.Abs(value) < 2.22044604925031E-15;
    }
  }
}
