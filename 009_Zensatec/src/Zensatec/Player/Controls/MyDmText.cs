/*
 * Builds the base text control and then puts its inner text block inside a border with a one-unit
 * margin and a white border brush.
 */
using Torlatro.DmEngine;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zensatec.Player.Controls
{
  public class MyDmText : DmText
  {
    public MyDmText()
      : base()
    {
      this.AddChild(null);
      Border border = new Border();
      border.Margin = new Thickness(1);
      border.BorderBrush = new SolidColorBrush(Colors.White);
      // The base's text block becomes the border's child, so the border added below holds the
      // text.
      border.Child = m_textBlock;

      this.AddChild(border);
    }
  }
}
