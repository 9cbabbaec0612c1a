/*
 * Two internal contracts live here: a comment renderer for VisualDmItem entries and a playback
 * controller with begin, stop, resume, pause and seek. The renderer draws items in batches or
 * singly within a drawing area, computes an item's offset at a given time, and releases items. Its
 * CreateAnimation returns an IPlaybackController, which links the two contracts.
 */
using System;
using Torlatro.DmEngine;

namespace Zensatec.Rendering
{
    internal interface ICommentRenderer
    {
        void RenderBatch(VisualDmItem[] items, float time, double scale, System.Windows.Media.FontFamily fontFamily, double fontSize, double opacity, System.Drawing.RectangleF area, int maxCount);

        void RenderItem(VisualDmItem item, double fontSize, double width, double height, System.Drawing.RectangleF area);

        Zensatec.Playback.IPlaybackController CreateAnimation(VisualDmItem item, double from, double to, float duration);

        float ComputeOffset(VisualDmItem item, float time);

        void ReleaseItem(VisualDmItem item);

        /// <summary>
        /// Takes the same font, effect, size and bold inputs that ApplyTextStyle applies to an
        /// existing element.
        /// </summary>
        System.Windows.UIElement CreateTextElement(System.Windows.Media.FontFamily fontFamily, Zensatec.Configuration.CommentEffect effect, double fontSize, bool bold);

        void ApplyTextStyle(System.Windows.UIElement element, System.Windows.Media.FontFamily fontFamily, Zensatec.Configuration.CommentEffect effect, double fontSize, bool bold);
    }
}

namespace Zensatec.Playback
{
    internal interface IPlaybackController
    {
        void Begin();

        void Stop();

        void Resume();

        void Pause();

        void Seek(System.TimeSpan position);
    }
}
