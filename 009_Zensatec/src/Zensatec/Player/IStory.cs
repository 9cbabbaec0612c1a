using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Torlatro.DmEngine;

namespace Zensatec.Player
{
    /// <summary>
    /// Draws comments on a canvas in step with playback. CurrentTime is in comment time units while
    /// ShiftTime is in seconds, so the two cannot be mixed without converting.
    /// </summary>
    public interface IStory
    {
        /// <summary>
        /// 设置弹幕画布
        /// </summary>
        /// <param name="canvas">已设置长宽的画布</param>
        void SetCanvas(Canvas canvas);

        /// <summary>
        /// 设置开始绘制弹幕
        /// </summary>
        void Begin();

        /// <summary>
        /// 暂停绘制弹幕
        /// </summary>
        void Pause();

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="time">时间</param>
        void Seek(TimeSpan time);

        /// <summary>
        /// 添加+返回弹幕
        /// </summary>
        VisualDmItem AddComment(DmItem dmItem);

        /// <summary>
        /// Takes items already wrapped for display, such as those AddComment returns.
        /// </summary>
        void AddItems(IEnumerable<VisualDmItem> dmItem);

        void RemoveItems(IEnumerable<VisualDmItem> removedDmItems);

        void Clean();
        /// <summary>
        /// 当弹幕窗口长宽变化时调用
        /// </summary>
        void Resize(double newWidth, double newHeight);

        /// <summary>
        /// 当外观设置发生变化时调用
        /// </summary>
        void RefreshTextEffect();

        /// <summary>
        /// 获取当前时间偏移（单位：弹幕时间）
        /// </summary>
        float CurrentTime { get; set; }

        /// <summary>
        /// 获取用户设置的弹幕偏移时间（单位：秒）
        /// </summary>
        float ShiftTime { get; set; }
        /// <summary>
        /// 设置时间缩放因子
        /// </summary>
        void SetDurationRateFactor(float playbackRate);
        void Initialize();
        bool IsStreamMode { get; set; }

    }
}
