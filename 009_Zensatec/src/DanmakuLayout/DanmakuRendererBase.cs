/*
 * Shared base for comment renderers that builds DmText elements and styles them with font, effect,
 * opacity, bold and the configured font size. It also refills a reused element from an item.
 * CreateTextElement calls ApplyTextStyle, so an override of ApplyTextStyle also changes how new
 * elements look. Layout, per-item rendering, animation creation and width measurement are left to
 * subclasses.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Media;

using Zensatec.Configuration;

using Torlatro.DmEngine;
using Torlatro.Injection;

using Zensatec.Player;
using Zensatec.Player.Controls;
using Zensatec.Playback;
using Zensatec.Rendering;

using FontFamily = System.Windows.Media.FontFamily;

namespace DanmakuLayout
{
    internal abstract class DanmakuRendererBase : ICommentRenderer
    {
        /// <summary>
        /// Resets the attached DmText from the item's text and color; UIElement must hold a
        /// DmText or this throws a NullReferenceException.
        /// </summary>
        public virtual void ReleaseItem(VisualDmItem d)
        {
            var text = d.UIElement as DmText;
            text.ContentText = d.Message;
            text.FontColor = d.Color.ToColor();
            text.DmItem = d;
        }

        public virtual UIElement CreateTextElement(FontFamily font, CommentEffect effect, double transparent, bool isMillboard)
        {
            DmTextBase output = new DmText();
            ApplyTextStyle(output, font, effect, transparent, isMillboard);
            return output;
        }

        public virtual void ApplyTextStyle(UIElement element, FontFamily font, CommentEffect effect, double transparent, bool isMillboard)
        {
            DmText text = element as DmText;
            // Unlike ReleaseItem, this returns without doing anything when the element is not a
            // DmText.
            if (text == null)
                return;
            // The font is assigned only when it differs, so an unchanged font causes no property
            // write.
            if (!Equals(text.FontFamily, font))
                text.FontFamily = font;
            text.TextEffect = effect;
            text.Opacity = transparent;
            text.BoldText = isMillboard;
            // The size is read from global configuration on every call rather than passed in, so a
            // changed setting takes effect the next time an element is styled.
            text.FontSize = GlobalConfig.CommentAppearance.Config.FontSize;
        }

        #region Abstract Methods

        public abstract void RenderBatch(VisualDmItem[] layer, float speedFactor, double nextPos,
                                         FontFamily font, double sizeMultipiler, double fontSizeMultipiler, RectangleF drawAreaSize, int framerateMultiplier);

        public abstract void RenderItem(VisualDmItem item, double sizeMultipiler, double fsm, double fontSizeMultipiler, RectangleF drawAreaSize);

        public abstract IPlaybackController CreateAnimation(VisualDmItem item, double sizeMultipiler, double fontSizeMultipiler, float maxWidth);

        /// <summary>
        /// DanmakuExtensions2.MeasureItemWidth calls this to get an item's width.
        /// </summary>
        public abstract float ComputeOffset(VisualDmItem item, float actualFontSize);

        #endregion
    }
}
