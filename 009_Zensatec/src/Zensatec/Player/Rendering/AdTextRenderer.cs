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
      // Only items whose text element is an AdText are laid out; any other item is left untouched.
      AdText adText = ele.dmText as AdText;
      if (adText == null) return;

      adText.Width = width;
      // The font scales with display height, e.g. a height of 720 gives a font size of 45.
      adText.FontSize = height / 16;
      // The element is sized and placed but stays hidden.
      adText.Visibility = Visibility.Hidden;
      // A z-index of 1001 draws it above the other comments.
      Panel.SetZIndex(adText, 1001);
      Canvas.SetLeft(adText, 0);
      Canvas.SetTop(adText, 0);
    }

    public void AddAdText(VisualDmItem ele, FontFamily fonttype, System.Windows.Media.Color fontclr, CommentEffect effect, double fontsize, bool stroke, bool lineBreak)
    {
      // Replaces any text element the item already had.
      ele.dmText = new AdText();
    }

    public void ReleaseItem(VisualDmItem ele)
    {
    }

    public UIElement CreateTextElement(FontFamily fonttype, CommentEffect effect, double fontsize, bool stroke)
    {
      return new AdText();
    }

    #endregion
  }
}
