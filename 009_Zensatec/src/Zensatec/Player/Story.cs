/*
 * Plays timed comment items on a WPF Canvas. allElements keeps every added item, and a 333 ms
 * timer tick picks those whose Time falls in the next 0.333-second window. The tick wraps each
 * picked item in an AnimationClass, puts its element on the canvas, starts its storyboard and
 * drops animations whose Time plus duration has passed. The tick only reads CurrentTime; the time
 * moves through its setter, Seek and Clean. Pause and Begin share isPausedTemporarily, and Seek,
 * Resize and RefreshTextEffect pause, rebuild layout or storyboards at the current offset, then
 * resume only if playback was running. SetCanvas must come first, since the other methods use the
 * canvas without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Torlatro.DmEngine;
using System.Threading;


namespace Zensatec.Player
{
    using Zensatec.Configuration;
    using System.Runtime.CompilerServices;

    public class Story : IStory
    {
        #region 字段
        /// <summary>
        /// Width in seconds of the window scanned per tick; it matches the timer period in
        /// milliseconds below, so each tick looks ahead by one period.
        /// </summary>
        const float TIME_PER_RENDER = 0.333f;
        const int TIME_PER_RENDER_TICKS = 333;

        /// <summary>
        /// Inclusive lower bound of the next tick's window; Seek sets it to the seek target and
        /// Clean sets it to zero.
        /// </summary>
        float endTimeofLastRenderring = 0; //最后一个渲染剧本时的NowTime 防止相同剧本出现两次

        Canvas displayCanvas = null;
        Timer storyTimer = null;

        /// <summary>
        /// Every item known to the story, shown or not; Seek and the tick pick from it.
        /// </summary>
        readonly List<VisualDmItem> allElements = new List<VisualDmItem>();
        /// <summary>
        /// Only items currently on the canvas with their storyboards, capped by
        /// MaxCommentCountInScreen except for ForceDisplay items after Seek.
        /// </summary>
        readonly List<AnimationClass> animations = new List<AnimationClass>();

        /// <summary>
        /// 暂停状态，暂停时不渲染新的剧本
        /// </summary>
        bool isPausedTemporarily = true;

        /// <summary>
        /// Set only by Resize and zero until then; layout and storyboards are built from these
        /// sizes.
        /// </summary>
        double displayViewWidth, displayViewHeight;

        float nowTime = 0;           // 当前时间，不算偏移。建议不让nowTime小于上一个剧本的开始时间 否则会重复触发剧本
        float shiftTime = 0;         // 当前时间偏移值。显示时间 = nowTime + shift
        #endregion


        #region 公共函数
        /// <summary>
        /// Stores the canvas that receives every comment element; a later call replaces it without
        /// moving elements already added to the old one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCanvas(Canvas canvas)
        {
            this.displayCanvas = canvas;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Begin()
        {
            // Cleared before the timer is made, so the first tick, due immediately, already
            // renders.
            isPausedTemporarily = false;

            if (storyTimer == null)
            {
                // The timer is created only once and is never disposed here. Later calls only
                // clear the pause flag. The callback runs off the UI thread, so each tick's work is
                // handed to the Dispatcher and runs on the UI thread.
                storyTimer = new Timer(delegate
              {
                  DispatchHelper.Invoke(() =>
                  {
                  // A paused tick returns before touching state. Any later exception is swallowed
                  // so the timer keeps firing; if it happens before endTimeofLastRenderring
                  // advances, the next tick scans the same window again.
                  if (isPausedTemporarily)
                      return;
                  //开始
                  try
                  {
                      //判断是否有新剧本产生
                      float endTime = CurrentTime + TIME_PER_RENDER;

                      List<AnimationClass> animationList = new List<AnimationClass>(GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen);

                      // The window is [endTimeofLastRenderring, CurrentTime + 0.333). With the
                      // last end at 10.333 and CurrentTime 10.2 it is [10.333, 10.533); if
                      // CurrentTime has not moved since the last tick, the window is empty.
                      // Ignored items show only with ForceDisplay, and at most LineCount * 3
                      // candidates are taken.
                      foreach (var dm in allElements.Where(dm =>
                          (dm.ForceDisplay || !dm.Ignored) &&
                          dm.Time >= endTimeofLastRenderring &&
                          dm.Time < endTime).Take(GlobalConfig.CommentAppearance.Config.LineCount * 3))
                      {
                          // The screen cap counts active animations plus those built this tick.
                          // Candidates over the cap, like those cut by Take, are not retried,
                          // because endTimeofLastRenderring still moves past them.
                          if (animations.Count + animationList.Count < GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen)
                          {
                              var ani = new AnimationClass();
                              ani.ShowDm(dm);
                              animationList.Add(ani);
                          }
                      }
                      endTimeofLastRenderring = endTime;

                      if (animationList.Count > 0)
                      {
                          displayCanvas.Dispatcher.Invoke(new Action(() =>
                          {
                              animationList.ForEach(animation =>
                              {
                                  var element = animation.Target.UIElement as UIElement;
                                  // WPF rejects adding an element that is already a child, so it
                                  // is added only if missing.
                                  if (!displayCanvas.Children.Contains(element))
                                      displayCanvas.Children.Add(element);
                                  // Positions the element; ResumeSingleElementAnimation then
                                  // builds a fresh storyboard at the elapsed offset and leaves it
                                  // paused, so the Resume below starts it moving.
                                  SetTextAnimation(animation, true);
                                  ResumeSingleElementAnimation(animation);
                                  if (animation.StoryBoard != null)
                                      animation.StoryBoard.Resume();
                              });
                          }));

                          this.animations.AddRange(animationList);
                      }

                      //移除已结束的动画
                      float animationSpeed = (float)GlobalConfig.CommentAppearance.Config.Duration;

                      List<AnimationClass> dmaToRemove = new List<AnimationClass>(animations.Count);
                      animations.ForEach(delegate(AnimationClass dma)
                      {
                          // Expired once Time plus the configured duration is behind CurrentTime:
                          // an item at 5 s with an 8 s duration goes once CurrentTime passes 13.
                          if (dma.Target.Time + dma.Target.GetDuration(animationSpeed) < CurrentTime)
                              dmaToRemove.Add(dma);
                      });
                      // Canvas removal is queued with BeginInvoke while the list removal below
                      // happens at once, so an element can briefly stay on screen after leaving
                      // animations.
                      displayCanvas.Dispatcher.BeginInvoke(new Action(() =>
                      {
                          dmaToRemove.ForEach((dma) =>
                          {
                              displayCanvas.Children.Remove(dma.Target.UIElement as UIElement);
                          });
                      }));

                      this.animations.RemoveAll(dmaToRemove.Contains);
                  }
                  catch { } //容错
                  }
                  , DispatcherPriority.Normal);
              }, null, 0, TIME_PER_RENDER_TICKS);
            }

            // Runs on every call, not only the first, so Begin after Pause restarts storyboards
            // paused in place.
            animations.ForEach(animation =>
            {
                if (animation.StoryBoard != null)
                    animation.StoryBoard.Resume();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            // Ticks keep firing while paused but return early, so no new items appear and no
            // expiry runs.
            isPausedTemporarily = true;

            animations.ForEach(animation =>
            {
                if (animation.StoryBoard != null)
                    animation.StoryBoard.Pause();
            });

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Seek(TimeSpan time)
        {
            // Saved because Pause below overwrites the flag.
            bool previousSuspendedTemporarily = isPausedTemporarily;
            Pause();

            // The setter writes nowTime only, so with a shift of 2 s a seek to 10 s makes
            // CurrentTime read 12 s, and the window restarts there.
            CurrentTime = (float)time.TotalSeconds;
            endTimeofLastRenderring = CurrentTime;

            animations.Clear();
            displayCanvas.Children.Clear();

            float animationSpeed = (float)GlobalConfig.CommentAppearance.Config.Duration;

            // Picks items already in flight: started strictly before CurrentTime and not yet
            // finished. An item starting exactly at CurrentTime is left to the first tick, whose
            // window includes its lower bound.
            allElements.Where(dm =>
                (dm.ForceDisplay || !dm.Ignored) &&
                dm.Time < CurrentTime &&
                CurrentTime < dm.Time + dm.GetDuration(animationSpeed)
                ).ToList()
                         .ForEach(delegate(VisualDmItem dm)
                         {
                             // ForceDisplay items bypass the cap here, so after a seek the active
                             // count can exceed MaxCommentCountInScreen.
                             if (!dm.ForceDisplay && animations.Count >= GlobalConfig.CommentAppearance.Config.MaxCommentCountInScreen)
                                 return;
                             var ani = new AnimationClass();
                             ani.ShowDm(dm);
                             displayCanvas.Children.Add(dm.UIElement as UIElement);
                             animations.Add(ani);

                             // Each rebuilt storyboard is sought to CurrentTime minus the item's
                             // Time and left paused; Begin below resumes them all.
                             SetTextAnimation(ani, false);
                             ResumeSingleElementAnimation(ani);
                         });

            if (!previousSuspendedTemporarily)
            {
                Begin();
            }
        }

        /// <summary>
        /// Reuses the item if it already is a VisualDmItem, otherwise wraps it, then builds its
        /// visual with the item frame and appends it. Unlike AddItems, there is no duplicate check
        /// and no layout pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisualDmItem AddComment(DmItem dmItem)
        {
            VisualDmItem ret =
                (dmItem as VisualDmItem) ?? new VisualDmItem(dmItem);

            AddComment(ret, true);

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddComment(VisualDmItem ret, bool addItemFrame = false)
        {
            SetTextAnimation(ret, addItemFrame);
            allElements.Add(ret);
        }

        /// <summary>
        /// Appends a batch, dropping nulls and items already in allElements; duplicates inside one
        /// batch all pass, because the filtered list is built before AddRange. Visuals are built on
        /// the dispatcher without the item frame, then every cached item is laid out again.
        /// </summary>
        public void AddItems(IEnumerable<VisualDmItem> dmItem)
        {
            IList<VisualDmItem> dmItems =
                (dmItem as IList<VisualDmItem>) ?? dmItem.ToList();
            var willBeAdded = dmItems.Where(vdi => !allElements.Contains(vdi) && vdi != null).ToList();
            allElements.AddRange(willBeAdded);
            DispatchHelper.Invoke(() =>
            {
                willBeAdded.ForEach(vdi => SetTextAnimation(vdi, false));
            }
            ,DispatcherPriority.Normal);
            ReresizeCachedItems();
        }

        /// <summary>
        /// Removes the given items from allElements, lays out the rest again, then queues removal
        /// of their elements from the canvas. Entries in animations are left for the tick's expiry
        /// pass.
        /// </summary>
        public void RemoveItems(IEnumerable<VisualDmItem> removedDmItems)
        {
            var lst = removedDmItems.ToList();
            var willRemoved = allElements.FindAll(lst.Contains);
            allElements.RemoveAll(lst.Contains);
            ReresizeCachedItems();
            DispatchHelper.BeginInvoke(() =>
            {
                foreach (var vdi in willRemoved)
                {
                    var e = vdi.UIElement as UIElement;
                    // Only elements still on the canvas are removed, and a failure is ignored so
                    // the rest are still processed.
                    if (displayCanvas.Children.Contains(e))
                    {
                        try
                        {
                            displayCanvas.Children.Remove(e);
                        }
                        catch { }
                    }
                }
            }
            , DispatcherPriority.Normal);
        }

        /// <summary>
        /// Builds an item's visual through the animator the factory picks, using the configured
        /// font, color, effect, opacity and boldness; Opacity is a percentage, so 80 becomes 0.8.
        /// An item that already has a UIElement is left as is, so repeated calls do not rebuild it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTextAnimation(VisualDmItem target, bool addItemFrame = false)
        {
            if (target.UIElement is UIElement)
                return;

            ITextMessageAnimator anim = StoryBoardAnimationFactory.GetInstance(target);
            anim.Init(
                target,
                new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily),
                ColorExtensions.ToColor(target.Color),
                GlobalConfig.CommentAppearance.Config.Effect,
                GlobalConfig.CommentAppearance.Config.Opacity / 100.0,
                GlobalConfig.CommentAppearance.Config.IsBoldFont,
                addItemFrame);

        }

        /// <summary>
        /// Returns the story to an empty state at time zero: paused, canvas cleared, every
        /// storyboard stopped, both lists emptied, time, shift and window reset. The timer is kept,
        /// so a later Begin reuses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clean()
        {
            isPausedTemporarily = true;
            displayCanvas.Children.Clear();

            animations.ForEach(animation =>
            {
                if (animation.StoryBoard != null)
                {
                    animation.StoryBoard.Stop();
                }
            });

            animations.Clear();
            allElements.Clear();

            ShiftTime = 0;
            CurrentTime = 0;
            endTimeofLastRenderring = 0;
        }
        #endregion


        #region 私有函数


        /// <summary>
        /// Records the new size and, while paused, lays out every cached item and rebuilds each
        /// active storyboard at its elapsed offset for that size; playback resumes only if it was
        /// running.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(double newWidth, double newHeight)
        {
            this.displayViewWidth = newWidth;
            this.displayViewHeight = newHeight;

            // This local shadows the field and keeps the state from before Pause.
            var isPausedTemporarily = this.isPausedTemporarily;
            Pause();


            ReresizeCachedItems();
            animations.ForEach(delegate(AnimationClass ani)
            {
                SetTextAnimation(ani, true);
                ResumeSingleElementAnimation(ani);
            });

            if (!isPausedTemporarily)
            {
                Begin();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReresizeCachedItems()
        {
            // Share of height left for comments, clamped to 0..1: PreserveAreaPercent 20 gives
            // 0.8, 120 gives 0 and -10 gives 1.
            double preserveArea = (100 - GlobalConfig.CommentAppearance.Config.PreserveAreaPercent) / 100.0; //弹幕显示率
            if (preserveArea < 0f)
            {
                preserveArea = 0f;
            }
            if (preserveArea > 1.0f)
            {
                preserveArea = 1.0f;
            }

            // Height 600, share 0.8 and LineCount 12 give lines of 40 units; the division is in
            // double, so a LineCount of zero gives an infinite or NaN height, not an exception.
            var lineHeight = displayViewHeight * preserveArea / GlobalConfig.CommentAppearance.Config.LineCount;

            // Ignored items get no layout; each Mode is laid out as one group by that mode's
            // animator, so items are placed against others of the same mode.
            var groups = from vdi in allElements where !vdi.Ignored group vdi by vdi.Mode into g select g;
            foreach (var group in groups)
            {
                var animation = StoryBoardAnimationFactory.GetInstance(group.Key);
                animation.ReresizeContainerMargin(group, (float)GlobalConfig.CommentAppearance.Config.Duration, lineHeight,
                                                         displayViewWidth, displayViewHeight, GlobalConfig.CommentAppearance.Config.LineCount, GlobalConfig.CommentAppearance.Config.LineMaxCount);
            }
        }
        
        #region Resume动画相关

        /// <summary>
        /// Replaces the storyboard with one built for the current size and duration, moves it to
        /// the elapsed time and leaves it paused for the caller to resume. An item at 5 s with
        /// CurrentTime 7.5 is sought to 2.5 s; one not yet started stays at its beginning. Elements
        /// that are not a UserControl keep their old storyboard.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResumeSingleElementAnimation(AnimationClass ani)
        {
            UserControl userControl = ani.Target.UIElement as UserControl;
            if (null == userControl)
            {
                return;
            }

            if (ani.StoryBoard != null)
            {
                ani.StoryBoard.Stop();
            }

            var anim = StoryBoardAnimationFactory.GetInstance(ani.Target);
            ani.StoryBoard = anim.GetAnimationStoryboard(ani.Target, displayViewWidth, displayViewHeight, (float)GlobalConfig.CommentAppearance.Config.Duration);
            ani.StoryBoard.Begin();
            if (this.CurrentTime > ani.Target.Time)
            {
                ani.StoryBoard.Seek(
                    TimeSpan.FromSeconds(
                      CurrentTime - ani.Target.Time
                    )
                 );
            }
            ani.StoryBoard.Pause();
        }

        /// <summary>
        /// 往AnimationClass设置Storyboard动画
        /// </summary>
        /// <param name="ani">待改变的AnimationClass对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTextAnimation(AnimationClass ani, bool createNew = true)
        {
            // Places one active item using the same clamped share of height as
            // ReresizeCachedItems.
            double preserveArea = (100 - GlobalConfig.CommentAppearance.Config.PreserveAreaPercent) / 100.0; //弹幕显示率
            if (preserveArea < 0f)
            {
                preserveArea = 0f;
            }
            if (preserveArea > 1.0f)
            {
                preserveArea = 1.0f;
            }

            var anim = StoryBoardAnimationFactory.GetInstance(ani.Target);
            anim.ReresizeContainerMargin(ani.Target, displayViewWidth, displayViewHeight, GlobalConfig.CommentAppearance.Config.LineCount, preserveArea);
        }
        #endregion
        
        /// <summary>
        /// Reapplies font, color, effect, opacity and boldness to every item, then calls Resize
        /// with the unchanged size to redo layout and storyboards. Resize sees the story already
        /// paused and does not resume; the flag saved here decides whether Begin runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshTextEffect()
        {
            bool isPausedTemporaily = this.isPausedTemporarily;
            Pause();

            FontFamily fontFamily = new FontFamily(GlobalConfig.CommentAppearance.Config.FontFamily);

            allElements.ForEach(di =>
                {
                    ITextMessageAnimator anim = StoryBoardAnimationFactory.GetInstance(di);
                    anim.RefreshTextEffect(
                        di,
                        fontFamily,
                        ColorExtensions.ToColor(di.Color),
                        GlobalConfig.CommentAppearance.Config.Effect,
                        GlobalConfig.CommentAppearance.Config.Opacity / 100.0,
                        GlobalConfig.CommentAppearance.Config.IsBoldFont);
                });

            Resize(displayViewWidth, displayViewHeight);

            if (!isPausedTemporaily)
            {
                Begin();
            }

        }
        #endregion



        #region 时间相关



        /// <summary>
        /// 当前时间，等于 nowTime 加上偏移值
        /// </summary>
        public float CurrentTime
        {
            get
            {
                return nowTime + shiftTime;
            }
            set
            {
                nowTime = value;
            }
        }

        public float ShiftTime
        {
            get
            {
                return shiftTime;
            }
            set
            {
                // Changing the shift moves CurrentTime at once but leaves endTimeofLastRenderring
                // alone. A larger shift widens the next window, so items in the skipped span are
                // picked up to the Take limit; a smaller one gives empty windows until time
                // catches up.
                shiftTime = value;
            }
        }
        #endregion
    }
}
