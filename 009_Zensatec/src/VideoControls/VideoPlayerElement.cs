/*
 * Draws a media player's output as a WPF element and routes its drawing, measuring and arranging
 * through helper calls. The static constructor runs setup, registers startup steps, and then
 * passes on a default style key built from this type. OnRender hands the drawing context, the
 * player and a rectangle at the origin to a drawing call. SetScale stores a ratio in scale, which
 * ComputeVideoSize then uses to fit a size to that ratio.
 */
using System.Windows;
using System.Windows.Media;

namespace VideoControls
{
    class VideoPlayerElement : FrameworkElement // MediaPlayerRenderer
    {
        static VideoPlayerElement()
        {
            InitializeDependencies();
            // The three steps are registered in this order, and only after InitializeDependencies
            // has run.
            StartupSteps.Register(StartupSteps.FirstStep);
            StartupSteps.Register(StartupSteps.SecondStep);
            StartupSteps.Register(StartupSteps.Reserve);
            Session.Invoke(FrameworkElement.DefaultStyleKeyProperty, TextMeasurer.Invoke(typeof(VideoPlayerElement).TypeHandle, TextMeasurer.Default), new FrameworkPropertyMetadata(TextMeasurer.Invoke(typeof(VideoPlayerElement).TypeHandle, TextMeasurer.Default)), Session.Current);
        }
        protected override void OnRender(DrawingContext d)
        {
            Mossy.Invoke(this, d, Mossy.Patch);
            // player is cast to MediaPlayer here, so it must hold a MediaPlayer or null; any other
            // object throws InvalidCastException.
            Cedarwood.Invoke(d, (MediaPlayer)player, new Rect(new Point(), ErrorReporter.Invoke(this, ErrorReporter.Primary)), Cedarwood.Primary);
        }
        protected override Size ArrangeOverride(Size d)
        {
            return ClipboardService.Invoke(this, d, ClipboardService.Default);
        }

        protected override Size MeasureOverride(Size d)
        {
            // Measure and arrange use the same call with the same arguments, so the desired size
            // and the final size come from one computation.
            return ClipboardService.Invoke(this, d, ClipboardService.Default);
        }

        public void SetScale(double d)
        {
            scale = PrinterSettings.Invoke(d, PrinterSettings.Primary);
            Vireo.Invoke(this, Vireo.Aspen);
        }

        readonly object player;

        /// <summary>
        /// Starting ratio for ComputeVideoSize.
        /// </summary>
        double scale;

        private Size ComputeVideoSize(Size d)
        {
            double e, f, h;
            int l;
            double o;
            LayoutEngine.Invoke(d, LayoutEngine.Secondary);
            l = EffectLibrary.Invoke(player, EffectLibrary.Slot04);
            string s = UtopiaHolder.Invoke(ref l, UtopiaHolder.Primary);
            l = EffectLibrary.Invoke(player, EffectLibrary.Slot05);
            Packet.Invoke(WindowManager.Invoke(s, UtopiaHolder.Invoke(ref l, UtopiaHolder.Primary), WindowManager.Primary), Packet.Header);
            e = scale;
            // When the check on scale passes, the ratio comes from the player instead. It is the
            // fixed 1.7777777 if the Slot05 value passes the second check, and otherwise Slot04
            // divided by Slot05.
            if (ProgressTracker.Invoke(e, ProgressTracker.Primary) || ProgressTracker.Invoke(e, ProgressTracker.Secondary))
            {
                if (ProgressTracker.Invoke(EffectLibrary.Invoke(player, EffectLibrary.Slot05), ProgressTracker.Secondary))
                {
                    e = 1.7777777;
                }
                else
                {
                    e = (double)EffectLibrary.Invoke(player, EffectLibrary.Slot04) / (double)EffectLibrary.Invoke(player, EffectLibrary.Slot05);
                }
            }
            h = QuartzHolder.Invoke(ref d, QuartzHolder.Primary) / QuartzHolder.Invoke(ref d, QuartzHolder.Secondary);
            // Example: e = 2 with a first dimension of 800 and a second of 600 gives h ≈ 1.33, so
            // e > h and the result is 800 by 400. When the difference is under 0.01, the input
            // size is kept.
            if (PrinterSettings.Invoke(e - h, PrinterSettings.Primary) < 0.01)
            {
                f = QuartzHolder.Invoke(ref d, QuartzHolder.Primary);
                o = QuartzHolder.Invoke(ref d, QuartzHolder.Secondary);
            }
            else if (e > h)
            {
                f = QuartzHolder.Invoke(ref d, QuartzHolder.Primary);
                o = (int)(QuartzHolder.Invoke(ref d, QuartzHolder.Primary) / e);
            }
            else
            {
                o = QuartzHolder.Invoke(ref d, QuartzHolder.Secondary);
                f = (int)(QuartzHolder.Invoke(ref d, QuartzHolder.Secondary) * e);
            }
            return new Size(f, o);
        }

        internal static void InitializeDependencies()
        {
            Diagnostics2.Bootstrapper.Report();
        }
    }
}
