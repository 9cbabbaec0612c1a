/*
 * Picks a shared renderer for a danmaku item by its text mode and uses that renderer to measure
 * the item's width. AsDanmakuRenderer casts the item to VisualDmItem and passes its Mode to
 * GetRenderer. MeasureItemWidth then goes through that path and calls ComputeOffset on the chosen
 * renderer.
 */
using System;

using Torlatro.DmEngine;

using Zensatec.Rendering;
using Zensatec.Player.Rendering;
using DanmakuFixedRendering;
using DanmakuOverlay2;
using DanmakuRendering;
using DanmakuScrollRendering;

namespace DanmakuExtensions
{
    internal static class DanmakuExtensions2
    {
        /// <summary>
        /// Lazy&lt;T&gt; with no arguments builds the instance with its parameterless constructor
        /// on the first Value read, so each renderer is created once and shared by every caller.
        /// </summary>
        private static readonly Lazy<FixedDanmakuBehavior> fixedBehaviorLazy = new Lazy<FixedDanmakuBehavior>();
        private static readonly Lazy<DanmakuRenderer> rendererLazy = new Lazy<DanmakuRenderer>();
        private static readonly Lazy<ScrollDanmakuBehavior> scrollBehaviorLazy = new Lazy<ScrollDanmakuBehavior>();
        private static readonly Lazy<CommentRenderer> commentRendererLazy = new Lazy<CommentRenderer>();
        private static readonly Lazy<AdTextRenderer> adTextRendererLazy = new Lazy<AdTextRenderer>();

        /// <summary>
        /// The item must be a VisualDmItem, or the cast throws.
        /// </summary>
        public static ICommentRenderer AsDanmakuRenderer(this object item) => ((VisualDmItem)item).Mode.GetRenderer();

        #region Factory

        public static ICommentRenderer GetRenderer(this TextMode mode)
        {
            switch (mode)
            {
                case TextMode.Normal:
                    return scrollBehaviorLazy.Value;
                case TextMode.Bottom:
                    return rendererLazy.Value;
                case TextMode.Top:
                    return fixedBehaviorLazy.Value;
                default:
                    // Any mode other than Normal, Bottom or Top ends here, so new TextMode values
                    // need a case before items using them can be rendered.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        public static float MeasureItemWidth(this object item, float actualFontSize)
        {
            var d = (VisualDmItem)item;
            return d.AsDanmakuRenderer().ComputeOffset(d, actualFontSize);
        }
    }
}
