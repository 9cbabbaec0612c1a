/*
 * Renders ad text items. AddAdText attaches a new AdText to an item. RenderItem sizes that element
 * and places it hidden at the canvas's top-left, above other layers. CreateAnimation builds a
 * storyboard from the message's lines and wraps it in a playback controller. ComputeOffset takes
 * its total time from the same line split. The style, batch and release members have empty bodies.
 */
using System.Drawing;
using Torlatro.DmEngine;
using Zensatec.Configuration;
using System.Windows.Media;
using Torlatro.EventService;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using Zensatec.Player.Controls;
using Zensatec.Rendering;
using FontFamily = System.Windows.Media.FontFamily;

namespace Zensatec.Player.Rendering
{
  class AdTextRenderer : ICommentRenderer
  {
    #region ICommentRenderer 成员

    public void ApplyTextStyle(UIElement ele, FontFamily fontFamily, CommentEffect efect, double fontSize, bool lineBreak)
    {
    }

    public void RenderBatch(VisualDmItem[] eles, float ratio, double fontSize, FontFamily fontFamily, double lineHeight, double lineSpacing, RectangleF displayArea, int lineCount)
    {
    }

    public void RenderItem(VisualDmItem ele, double width, double height, double lineHeight, RectangleF displayArea)
    {
      // Items whose element is not an AdText are left untouched.
      AdText adText = ele.UIElement as AdText;
      if (adText == null) return;

      adText.Width = width;
      // For example, a height of 480 gives a font size of 30.
      adText.FontSize = height / 16;
      adText.Visibility = Visibility.Hidden;
      // A z-index of 1001 draws the ad above siblings with a lower z-index on the same panel.
      Panel.SetZIndex(adText, 1001);
      Canvas.SetLeft(adText, 0);
      Canvas.SetTop(adText, 0);
    }

    public void AddAdText(VisualDmItem ele, FontFamily fonttype, System.Windows.Media.Color fontclr, CommentEffect effect, double fontsize, bool stroke, bool lineBreak)
    {
      ele.UIElement = new AdText();
    }

    public void ReleaseItem(VisualDmItem ele)
    {
    }

    public UIElement CreateTextElement(FontFamily fonttype, CommentEffect effect, double fontsize, bool stroke)
    {
      return new AdText();
    }

    public Zensatec.Playback.IPlaybackController CreateAnimation(VisualDmItem ele, double width, double height, float duration)
    {
      // Each line of the text is shown in turn for the duration, as AdText's storyboard does.
      AdText adText = (AdText)ele.UIElement;
      // The hard cast throws unless AddAdText has already given the item an AdText. The duration
      // is truncated, so 2.9 becomes 2.
      Storyboard storyboard = adText.BuildAnimation(GetLines(ele), (int)duration);
      // Beginning with isControllable set to true lets the pause, resume, stop and seek delegates
      // act on the same storyboard for that element.
      return new global::Playback.PlaybackController(() => storyboard.Begin(adText, true), () => storyboard.Stop(adText),
        () => storyboard.Resume(adText), () => storyboard.Pause(adText), position => storyboard.Seek(adText, position, TimeSeekOrigin.BeginTime));
    }

    /// <summary>
    /// For example, a duration of 5 and a two-line message give (5 + 3) * 2 = 16.
    /// </summary>
    public float ComputeOffset(VisualDmItem ele, float duration)
    {
      // Every line takes its duration plus the 3 hidden seconds between lines.
      return (duration + 3) * GetLines(ele).Length;
    }

    private static string[] GetLines(VisualDmItem ele)
    {
      // Dropping empty entries makes "a\r\nb" two lines, not three. A message made only of line
      // breaks gives no lines, and then an offset of 0.
      return ele.Message.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    #endregion
  }
}
