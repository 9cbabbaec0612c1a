/*
 * Routes actions from worker threads onto the current WPF Application's dispatcher, blocking with
 * Invoke or queuing with BeginInvoke. Every call reads Application.Current afresh, so no state is
 * kept between calls. With no current Application, CheckAccess returns false and both invoke
 * methods do nothing.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Zensatec.Player
{
    /// <summary>
    /// 用于处理视频流回调函数所在的线程和UI线程进行交互的静态类
    /// </summary>
    public abstract class DispatchHelper
    {
        /// <summary>
        /// 检测是否位于UI线程调用
        /// </summary>
        public static bool CheckAccess()
        {
            Dispatcher dispatcher = null;

            // 存在WPF线程
            if (Application.Current != null)
                dispatcher = Application.Current.Dispatcher;
            // Also false outside a WPF host, where Application.Current is null.
            return dispatcher != null && dispatcher.CheckAccess();
        }

        /// <summary>
        /// 同步调用UI线程执行
        /// </summary>
        /// <param name="action">操作</param>
        /// <param name="priority">优先级</param>
        public static void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Dispatcher dispatcher = null;

            // With no Application the action is dropped silently, not run on the calling thread.
            if (Application.Current == null)
                return;
            dispatcher = Application.Current.Dispatcher;
            // Already on the UI thread, the action runs directly and the priority is not used.
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action, priority);
        }

        /// <summary>
        /// 异步调用UI线程执行
        /// </summary>
        /// <param name="action">操作</param>
        /// <param name="priority">优先级</param>
        public static void BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Dispatcher dispatcher = null;

            if (Application.Current == null)
                return;
            dispatcher = Application.Current.Dispatcher;
            // On the UI thread this runs the action at once rather than queuing it, so its effects
            // are visible before BeginInvoke returns.
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action, priority);
        }
    }
}
