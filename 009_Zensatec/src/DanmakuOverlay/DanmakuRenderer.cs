/*
 * Keeps every known comment in a dictionary keyed by ID and shows each one on a WPF canvas once
 * playback reaches its time, borrowing visuals from per-mode pools of pre-built elements. A
 * threading timer fires UpdateThreadHandler every 333 ms. The handler moves itself onto the canvas
 * dispatcher, shows comments due in the next third of a second, and hides those whose time on
 * screen has ended, returning their elements to the pools. Initialize builds the pools and
 * SetCanvas supplies the canvas; both are needed before showing, seeking or refreshing. Seek,
 * Resize and RefreshTextEffect pause, rebuild, and resume only if playback was running.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Torlatro.DmEngine;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using Zensatec.Playback;
using Zensatec.Rendering;
using Zensatec.Configuration;
using Zensatec.Player;
using DanmakuItems;
using DanmakuExtensions;

namespace DanmakuOverlay
{
    internal class DanmakuRenderer : Zensatec.Player.IStory
    {

        /// <summary>
        /// The playback time up to which comments have been loaded
        /// </summary>
        private float renderTime;
        /// <summary>
        /// The getter adds ShiftTime but the setter writes only playbackTime, so with ShiftTime 2,
        /// setting 10 reads back as 12.
        /// </summary>
        public float CurrentTime
        {
            get
            {
                return playbackTime + ShiftTime;
            }
            set
            {
                playbackTime = value;
            }
        }

        float shiftTime;
        public float ShiftTime { get { return shiftTime; } set { shiftTime = value; } }

        /// <summary>
        /// Multiplies the configured Duration unless IsFixedRate is set; SetDurationRateFactor
        /// stores the reciprocal of the displayed span here.
        /// </summary>
        float screenChangingRate = 1f;

        /// <summary>
        /// A concurrent dictionary lets the tick enumerate Values while items are added or removed;
        /// AddComment overwrites an existing ID, AddItems keeps the first.
        /// </summary>
        readonly ConcurrentDictionary<long, VisualDmItem> vDi = new ConcurrentDictionary<long, VisualDmItem>();
        /// <summary>
        /// Holders for comments that have been shown and not yet expired; a holder can stay here
        /// without an element when its pool was empty.
        /// </summary>
        readonly List<DanmakuItemHolder> activeDanmakus = new List<DanmakuItemHolder>();

        double actualWidth;
        double actualHeight;

        float playbackTime;

        Canvas? commentsCanvas;
        System.Threading.Timer? timerUpdateActivebeDanmaku;
        /// <summary>
        /// Free elements per mode; null until Initialize runs, and every pool lookup below indexes
        /// it directly.
        /// </summary>
        Dictionary<TextMode, ConcurrentStack<UIElement>>? rndPool;
        /// <summary>
        /// The full set built by Initialize, kept so Clean can refill the pools with every element.
        /// </summary>
        readonly Dictionary<TextMode, UIElement[]> rendererElements = new Dictionary<TextMode, UIElement[]>();

        bool isPaused = true;
        public void Pause()
        {
            isPaused = true;
            activeDanmakus.ForEach(dm => dm.Visual?.Pause());
        }

        public void SetCanvas(Canvas canvas)
        {
            commentsCanvas = canvas;
        }

        void UpdateThreadHandler(object? _)
        {
            // The timer keeps firing while paused; ticks simply return here.
            if (isPaused) return;
            // The tick runs on the UI thread, where Seek, Pause, Resize and Clean change the same
            // list and window bound.
            if (commentsCanvas != null && !commentsCanvas.Dispatcher.CheckAccess())
            {
                commentsCanvas.Dispatcher.BeginInvoke(new Action(() => UpdateThreadHandler(null)));
                return;
            }
            try
            {
                // The window runs from renderTime to a third of a second ahead, one timer period.
                // With renderTime 10.0 and CurrentTime 10.0, comments at times 10.0 up to but not
                // including 10.333 load, and the next tick starts at 10.333.
                var current = CurrentTime + 0.333f;
                var displayedDms = new List<DanmakuItemHolder>(GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen);
                var willDisplayDms = vDi.Values.Where(dm => (dm.ForceDisplay || (!dm.Ignored && !string.IsNullOrEmpty(dm.Message)))
                    && dm.Time >= renderTime && dm.Time < current).ToArray();
                for (var i = 0; i < willDisplayDms.Length; i++)
                {
                    var comment = willDisplayDms[i];
                    // A comment skipped here for lack of room is not retried: renderTime moves
                    // past it, so only a later Seek can attach it.
                    if (activeDanmakus.Count + displayedDms.Count >= GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen)
                        continue;
                    // With MaxScreenCount 3, screen numbers 0 to 2 are shown and 3 or more are
                    // dropped.
                    if (comment.ScreenNumber > GlobalConfig.CommentAppearance.Config.MaxScreenCount - 1)//Topmost lane
                    {
                        //comment not rendered
                        continue;
                    }

                    displayedDms.Add(new DanmakuItemHolder { Item = comment });
                }
                renderTime = current;
                if (displayedDms.Count > 0)
                {
                    // Invoke waits for ShowItem to finish before the holders join the active list.
                    commentsCanvas.Dispatcher.Invoke(() => displayedDms.ForEach(ShowItem));
                    activeDanmakus.AddRange(displayedDms);
                }
                // Duration 8 with a rate of 2 gives 16 seconds; with IsFixedRate the rate is
                // ignored.
                var displayDuration = (float)GlobalConfig.CommentAppearance.Config.Duration * (GlobalConfig.CommentAppearance.Config.IsFixedRate ? 1f : screenChangingRate);
                var waitingToRemove = new List<DanmakuItemHolder>(activeDanmakus.Count);
                // Expiry uses the same length as layout and animation: Duration 8 and rate 2 give
                // 16 seconds on screen.
                waitingToRemove.AddRange(activeDanmakus.ToArray().Where(dm => dm.Item.Time + dm.Item.MeasureItemWidth(displayDuration) < CurrentTime));
                // RemoveAll by membership, so each holder chosen for expiry leaves the list
                // exactly once.
                activeDanmakus.RemoveAll(waitingToRemove.Contains);
                if (waitingToRemove.Count > 0)
                    commentsCanvas.Dispatcher.BeginInvoke(new Action(() => waitingToRemove.ForEach(HideItem)));
            }
            catch
            {
            }
        }

        private void ShowItem(DanmakuItemHolder dm)
        {
            // An empty pool leaves the comment undrawn, but the caller still adds its holder to
            // the active list.
            if (!rndPool[dm.Item.Mode].TryPop(out var element)) return;
            dm.Item.UIElement = element;
            dm.Item.AsDanmakuRenderer().ReleaseItem(dm.Item);
            // A WPF element can have only one parent panel, so it is removed from any other canvas
            // before being added here.
            if (!commentsCanvas.Children.Contains(element))
            {
                if (VisualTreeHelper.GetParent(element) is Canvas parent)
                    parent.Children.Remove(element);
                commentsCanvas.Children.Add(element);
            }
            // Positioning comes before animating because the animation is built from the placed
            // element.
            PositionItem(dm);
            AnimateItem(dm);
            dm.Visual?.Resume();
        }

        private void HideItem(DanmakuItemHolder dm)
        {
            // The item's element reference is cleared before the element goes back to the pool, so
            // the item never points at an element another comment may take.
            var element = dm.Item.UIElement as UIElement;
            dm.Item.UIElement = null;
            if (element == null) return;
            commentsCanvas.Children.Remove(element);
            rndPool[dm.Item.Mode].Push(element);
        }

        public void Begin()
        {
            isPaused = false;
            // The timer is created once, with no delay, and later calls only clear the pause flag
            // and resume visuals.
            timerUpdateActivebeDanmaku ??= new System.Threading.Timer(UpdateThreadHandler, null, 0, 333);
            activeDanmakus.ForEach(dm => dm.Visual?.Resume());
        }

        public void Seek(TimeSpan time)
        {
            var wasPaused = isPaused;
            Pause();
            // renderTime takes the shifted time, so the next tick loads only comments after the
            // seek point.
            CurrentTime = (float)time.TotalSeconds;
            renderTime = CurrentTime;
            activeDanmakus.Clear();
            commentsCanvas.Children.Clear();
            // Every element goes back to its pool first; items with no element are skipped inside
            // ReturnToPool.
            vDi.Values.ToList().ForEach(ReturnToPool);
            var displayDuration = (float)GlobalConfig.CommentAppearance.Config.Duration * (GlobalConfig.CommentAppearance.Config.IsFixedRate ? 1f : screenChangingRate);
            // Comments whose span covers the new time are reattached: seeking to 20 with a 16
            // second span brings back a comment at 15, animated from 5 seconds in.
            vDi.Values.Where(dm => (dm.ForceDisplay || (!dm.Ignored && !string.IsNullOrEmpty(dm.Message)))
                && dm.Time < CurrentTime && CurrentTime < dm.Time + dm.MeasureItemWidth(displayDuration)).ToList().ForEach(ReattachItem);
            if (wasPaused) return;
            Begin();
        }

        private void ReturnToPool(VisualDmItem item)
        {
            if (item.UIElement == null) return;
            var element = item.UIElement as UIElement;
            item.UIElement = null;
            rndPool[item.Mode].Push(element);
        }

        private void ReattachItem(VisualDmItem item)
        {
            // ForceDisplay bypasses the on-screen count limit but not the screen-number limit.
            if (!item.ForceDisplay && activeDanmakus.Count >= GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen) return;
            if (item.ScreenNumber > GlobalConfig.CommentAppearance.Config.MaxScreenCount - 1) return;
            var dm = new DanmakuItemHolder { Item = item };
            if (!rndPool[item.Mode].TryPop(out var element)) return;
            item.UIElement = element;
            item.AsDanmakuRenderer().ReleaseItem(item);
            if (!commentsCanvas.Children.Contains(element))
            {
                if (VisualTreeHelper.GetParent(element) is Canvas parent)
                    parent.Children.Remove(element);
                commentsCanvas.Children.Add(element);
            }
            // The holder is added before animating; its animation stays paused until Begin resumes
            // active visuals.
            activeDanmakus.Add(dm);
            PositionItem(dm);
            AnimateItem(dm);
        }

        public void ApplyCurrentTime()
        {
            // Re-seeks to the unshifted playback time, rebuilding what is on screen from scratch.
            Seek(TimeSpan.FromSeconds(playbackTime));
        }

        public VisualDmItem AddComment(DmItem item)
        {
            // A plain DmItem is wrapped; the item is stored without running layout, unlike
            // AddItems.
            var visualItem = item as VisualDmItem ?? new VisualDmItem(item);
            AddItem(visualItem, true);
            return visualItem;
        }

        private void AddItem(VisualDmItem item, bool isNew = false)
        {
            vDi[item.ID] = item;
        }

        public void AddItems(IEnumerable<VisualDmItem> items)
        {
            foreach (var item in items)
            {
                if (item != null && !vDi.ContainsKey(item.ID))
                    vDi[item.ID] = item;
            }
            LayoutItems();
        }

        public void RemoveItems(IEnumerable<VisualDmItem> items)
        {
            var removedItems = new List<VisualDmItem>();
            foreach (var item in items)
            {
                if (vDi.TryRemove(item.ID, out _))
                    removedItems.Add(item);
            }
            // Layout runs again at once, while the visual cleanup is queued to the dispatcher.
            LayoutItems();
            DispatchHelper.BeginInvoke(() =>
            {
                foreach (var item in removedItems)
                {
                    var element = item.UIElement as UIElement;
                    // The comment leaves the active list too, so its expiry does not hide the
                    // element again once another comment has taken it from the pool.
                    item.UIElement = null;
                    activeDanmakus.FindAll(dm => dm.Item == item).ForEach(dm => { dm.Visual?.Stop(); activeDanmakus.Remove(dm); });
                    if (element == null || !commentsCanvas.Children.Contains(element)) continue;
                    try
                    {
                        commentsCanvas.Children.Remove(element);
                        rndPool[item.Mode].Push(element);
                    }
                    catch
                    {
                    }
                }
            }, DispatcherPriority.Normal);
        }

        private UIElement CreateNewRenderer(TextMode mode)
        {
            // Opacity is configured as a percent, so 80 becomes 0.8.
            return mode.GetRenderer().CreateTextElement(new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily), GlobalConfig.CommentAppearance.Config.Effect, GlobalConfig.CommentAppearance.Config.Opacity / 100d, GlobalConfig.CommentAppearance.Config.IsBoldFont);
        }

        public void Clean()
        {
            isPaused = true;
            commentsCanvas.Children.Clear();
            activeDanmakus.ForEach(dm => dm.Visual?.Stop());
            activeDanmakus.Clear();
            vDi.Clear();
            // Pools are refilled from the full element sets, whatever was taken before. The timer
            // is not stopped; it stays idle because isPaused is set.
            foreach (var item in rendererElements)
                rndPool[item.Key] = new ConcurrentStack<UIElement>(item.Value);
            ShiftTime = 0f;
            CurrentTime = 0f;
            renderTime = 0f;
            screenChangingRate = 1f;
        }

        public void Resize(double width, double height)
        {
            actualWidth = width;
            actualHeight = height;
            var wasPaused = isPaused;
            Pause();
            LayoutItems();
            activeDanmakus.ForEach(RefreshItem);
            if (wasPaused) return;
            Begin();
        }

        private void LayoutItems()
        {
            var items = vDi.Values.ToList();
            // In stream mode only comments at or after the current time are laid out.
            if (IsStreamMode)
                items = vDi.Values.Where(dm => dm.Time >= CurrentTime).ToList();
            var area = GetRenderArea();
            var fontFamily = new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily);
            var groups = items.Where(dm => dm.ForceDisplay || (!dm.Ignored && !string.IsNullOrEmpty(dm.Message)))
                .GroupBy(dm => dm.Mode)
                .Select(group => group);
            foreach (var group in groups)
            {
                var renderer = group.Key.GetRenderer();
                // Each mode's comments are laid out together in one batch call, with the same
                // display duration the tick uses for expiry.
                renderer.RenderBatch(group.ToArray(), (float)GlobalConfig.CommentAppearance.Config.Duration * (GlobalConfig.CommentAppearance.Config.IsFixedRate ? 1f : screenChangingRate), GlobalConfig.CommentAppearance.Config.FontSize, fontFamily, actualWidth, actualHeight, area, GlobalConfig.CommentAppearance.Config.LineMaxCount);
            }
        }

        private void PositionItem(DanmakuItemHolder dm)
        {
            var area = GetRenderArea();
            dm.Item.AsDanmakuRenderer().RenderItem(dm.Item, actualWidth, actualHeight, GlobalConfig.CommentAppearance.Config.FontSize, area);
        }

        private System.Drawing.RectangleF GetRenderArea()
        {
            var bottomPercent = GlobalConfig.CommentAppearance.Config.PreserveAreaPercent / 100f;
            var topPercent = GlobalConfig.CommentAppearance.Config.PreserveTopPercent / 100f;
            // With height 1000, top 10 and bottom 20 percent, the area starts at y 100 and is 700
            // high; percentages above 100 in total would give a negative height, which is clamped
            // to zero.
            var area = new System.Drawing.RectangleF(0f, (float)actualHeight * topPercent, (float)actualWidth, (float)actualHeight * (1f - topPercent - bottomPercent));
            if (area.Width < 0f) area.Width = 0f;
            if (area.Height < 0f) area.Height = 0f;
            return area;
        }

        private void AnimateItem(DanmakuItemHolder dm)
        {
            // Only UserControl elements are animated; otherwise any earlier Visual is left as it
            // was.
            if (!(dm.Item.UIElement is UserControl)) return;
            dm.Visual?.Stop();
            var renderer = dm.Item.AsDanmakuRenderer();
            dm.Visual = renderer.CreateAnimation(dm.Item, actualWidth, actualHeight, (float)GlobalConfig.CommentAppearance.Config.Duration * (GlobalConfig.CommentAppearance.Config.IsFixedRate ? 1f : screenChangingRate));
            // The animation is started, jumped to the comment's elapsed time, then paused, so a
            // comment shown late appears partway along its path; callers resume it.
            dm.Visual.Begin();
            if (CurrentTime > dm.Item.Time)
                dm.Visual.Seek(TimeSpan.FromSeconds(CurrentTime - dm.Item.Time));
            dm.Visual.Pause();
        }

        private void RefreshItem(DanmakuItemHolder dm)
        {
            PositionItem(dm);
            AnimateItem(dm);
        }

        public void Initialize()
        {
            lock (this)
            {
                // The lock and null check make the pools build only once even if Initialize is
                // called again.
                if (rndPool != null) return;
                rndPool = new Dictionary<TextMode, ConcurrentStack<UIElement>>(5);
                // At least 600 normal elements are built; top and bottom get 20 per screen with a
                // floor of 80, so MaxScreenCount 3 gives 80 and 5 gives 100.
                var maxReusableCommentCount = Torlatro.MathUtils.Clamp(GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen, 600, int.MaxValue);
                var maxTextColumns = Torlatro.MathUtils.Clamp(GlobalConfig.CommentAppearance.Config.MaxScreenCount * 20, 80, int.MaxValue);

                var combined = Enumerable.Range(0, maxReusableCommentCount).Select(rd1 => CreateNewRenderer(TextMode.Normal)).ToArray();
                var top = Enumerable.Range(0, maxTextColumns).Select(rdc3 => CreateNewRenderer(TextMode.Top)).ToArray();
                var bottom = Enumerable.Range(0, maxTextColumns).Select(rdc1 => CreateNewRenderer(TextMode.Bottom)).ToArray();
                rendererElements[TextMode.Normal] = combined;
                rendererElements[TextMode.Top] = top;
                rendererElements[TextMode.Bottom] = bottom;
                foreach (var item in rendererElements)
                    rndPool[item.Key] = new ConcurrentStack<UIElement>(item.Value);
            }
        }

        public void RefreshTextEffect()
        {
            if (rndPool == null) return;
            var wasPaused = isPaused;
            Pause();
            var fontFamilyCache = new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily);
            foreach (var textModeItem in rndPool)
            {
                var renderer = textModeItem.Key.GetRenderer();
                // Restyles the free elements in each pool; elements in use are restyled through
                // the active list below.
                foreach (var renderingItem in textModeItem.Value)
                {
                    renderer.ApplyTextStyle(renderingItem, fontFamilyCache, GlobalConfig.CommentAppearance.Config.Effect, GlobalConfig.CommentAppearance.Config.Opacity / 100d, GlobalConfig.CommentAppearance.Config.IsBoldFont);
                }
            }
            activeDanmakus.ForEach(item =>
            {
                item.Item.AsDanmakuRenderer().ApplyTextStyle((UIElement)item.Item.UIElement, fontFamilyCache, GlobalConfig.CommentAppearance.Config.Effect, GlobalConfig.CommentAppearance.Config.Opacity / 100d, GlobalConfig.CommentAppearance.Config.IsBoldFont);
            });
            // Resizing to the same size lays out and re-animates everything with the new style;
            // Resize sees playback as paused, so only the Begin below resumes it.
            Resize(actualWidth, actualHeight);
            if (wasPaused) return;
            Begin();
        }

        public void SetDurationRateFactor(float displayedTimeSpan)
        {
            // The rate is the reciprocal of the span: 0.5 gives 2, doubling how long comments stay
            // on screen. Changes under 0.001 are ignored, so repeated requests do not trigger a
            // full restyle.
            float newCurrent = 1f / displayedTimeSpan;
            if (Math.Abs(screenChangingRate - newCurrent) > 0.001)//there may be repetitive request
            {
                screenChangingRate = newCurrent;
                RefreshTextEffect();
            }
        }
        /// <summary>
        /// When set, LayoutItems skips comments earlier than the current time.
        /// </summary>
        bool _isStreamMode;
        public bool IsStreamMode { get => _isStreamMode; set => _isStreamMode = value; }
    }
}
