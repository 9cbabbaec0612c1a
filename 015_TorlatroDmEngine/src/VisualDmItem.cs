/*
 * Extends DmItem with render-side state: layout position, the UI object, interaction hooks,
 * display flags and creation time. Every added member is marked XmlIgnore, so XML serialization
 * covers only the inherited DmItem data. Items are built empty or copied from a DmItem, and
 * ToString formats them for debug output.
 */
using System;
using System.Xml.Serialization;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// 用于渲染表示弹幕的项，包括视觉信息和逻辑信息
    /// 包含除计算排版外的全部属性
    /// </summary>
    public class VisualDmItem : DmItem
    {
        /// <summary>
        /// 弹幕所在的行号
        /// </summary>
        [XmlIgnore]
        public int LineNumber { get; set; } = -1; // 设为-1 = 不会显示

        /// <summary>
        /// 弹幕出现在第几屏（为从动画类型弹幕滚动时多屏显示设计）
        /// </summary>
        [XmlIgnore]
        public int ScreenNumber { get; set; } = 0;

        /// <summary>
        /// 弹幕对象(不同引擎下弹幕容器的父控件,引擎中不依赖具体的界面类型)
        /// </summary>
        [XmlIgnore]
        public object UIElement { get; set; }

        /// <summary>
        /// 单条弹幕是否忽略显示（不会进入引擎计算）
        /// </summary>
        [XmlIgnore]
        public bool Ignored { get; set; } = false;

        /// <summary>
        /// 渲染前避免重叠的工具，用来强制显示弹幕（不进行避免重叠的判断）
        /// </summary>
        [XmlIgnore]
        public bool ForceDisplay { get; set; } = false;

        #region Click/Contextmenu events handling
        /// <summary>
        /// 设置弹幕触发的点击事件
        /// </summary>
        [XmlIgnore]
        public Action OnClick { get; set; }
        /// <summary>
        /// 设置弹幕触发的弹出菜单事件
        /// </summary>
        [XmlIgnore]
        public object ContextMenu { get; set; }
        /// <summary>
        /// 通知的按钮文字与内容，以“|”分隔
        /// </summary>
        [XmlIgnore]
        public string Related { get; set; }
        #endregion

        #region Track the play time of the DM item
        /// <summary>
        /// 当前弹幕创建的时间（非播放器打开时间），用来计算弹幕动画时间
        /// </summary>
        [XmlIgnore]
        public DateTime CreatedTime { get; set; } = DateTime.Now;
        #endregion

        #region Constructor
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances during
        /// deserialization.
        /// </summary>
        public VisualDmItem()
        {
        }
        /// <summary>
        /// Copies the inherited fields from dm one by one while render state keeps its defaults,
        /// such as LineNumber -1; a null dm throws NullReferenceException.
        /// </summary>
        public VisualDmItem(DmItem dm)
        {
            ID = dm.ID;
            UserID = dm.UserID;
            Time = dm.Time;
            Mode = dm.Mode;
            Color = dm.Color;
            Size = dm.Size;
            Timestamp = dm.Timestamp;
            Pool = dm.Pool;
            Message = dm.Message;
            Group = dm.Group;
        }
        #endregion

        /// <summary>
        /// 重写DmItem的ToString，用来表示出这条弹幕（不一定来自XML源）
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null UIElement shows as Invalid, otherwise the runtime type name of the UI object.
            var objtype = UIElement == null ? "Invalid" : UIElement.GetType().Name;
            // Joins today's date with CreatedTime's time of day, so an item created yesterday at
            // 23:50 prints with today's date and 23:50.
            return $"{DateTime.Today + CreatedTime.TimeOfDay} ({LineNumber}) <{objtype}> {Message}";
        }
    }
}
