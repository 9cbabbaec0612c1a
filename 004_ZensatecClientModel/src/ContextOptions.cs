/*
 * Settings for a playback context; both numeric settings default to null.
 */
using Torlatro.DmEngine;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public class ContextOptions
    {
        /// <summary>
        /// False by default, meaning comments stay on unless this is set.
        /// </summary>
        public bool IsCommentOff { get; set; } = false;

        /// <summary>
        /// 播放速率。为null自动设置。
        /// </summary>
        public float? PlaybackRate { get; set; } = null;

        /// <summary>
        /// 宽高比。为null自动计算。
        /// </summary>
        public double? AspectRatio { get; set; } = null;
    }
}
