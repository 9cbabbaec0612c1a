/*
 * Stores the options for on-screen comment display, each field written as an XML element under its
 * own name. ValidateValues resets out-of-range numbers, and ConfigurationManager runs it on every
 * Config read.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    [Serializable]
    public class CommentAppearanceSettings : ConfigurationBase
    {
        [XmlElement]
        public string FontFamily = "Microsoft YaHei";

        [XmlElement]
        public int FontSize = 25;


        [XmlElement]
        public int Opacity = 100;

        [XmlElement]
        public CommentEffect Effect = CommentEffect.ShadowEffect;

        /// <summary>
        /// 从屏幕左边到右边弹幕的保留区域的宽度百分比
        /// </summary>
        [XmlElement]
        public int PreserveAreaPercent = 17;

        /// <summary>
        /// 从屏幕顶边到下边弹幕的保留区域的高度百分比
        /// </summary>
        [XmlElement]
        public int PreserveTopPercent = 0;

        [XmlElement]
        public bool IsBoldFont = false;

        [XmlElement]
        public ArrangeMode ArrangeMode = ArrangeMode.TopFirst;

        [XmlElement]
        public double Duration = 9.0;

        [XmlElement]
        public int DefaultSendingColor = 0xFFFFFF;
        
        /// 滚动弹幕
        [XmlElement]
        public int MaxCommentCountInScreen = 200; //单屏最大同时出现的弹幕数量
        /// <summary>
        /// Has no initializer, so a new object holds null here. ValidateValues checks neither this
        /// field nor AdditionCommentFrequency, MaxCommentCountInScreen, DefaultSendingColor or
        /// ChsConvertMode.
        /// </summary>
        [XmlElement]
        public string AdditionCommentFile;
        [XmlElement]
        public int AdditionCommentFrequency = 0;
        [XmlElement]
        public int MaxScreenCount = 1;
        [XmlElement]
        public int LineMaxCount = 60;
        
        [XmlElement]
        public int FrameRate = 60;
        [XmlElement]
        public bool IsFixedRate = false;
        [XmlElement]
        public bool UseDefaultFrameRate = false;

        [XmlElement]
        public int ChsConvertMode = 0;

        /// <summary>
        /// An out-of-range value is replaced by the given default, not clamped to the nearest
        /// bound. FontSize 0 becomes 25 rather than 1, and Duration 45 becomes 9 rather than 30.
        /// Bounds are inclusive, so FrameRate 30 and 160 are both kept.
        /// </summary>
        public override void ValidateValues()
        {
            ShrinkInt(ref FontSize, 1, 1000, 25);

            ShrinkInt(ref LineMaxCount, 4, 1000, 60);
            ShrinkInt(ref Opacity, 0, 100, 100);
            ShrinkInt(ref PreserveAreaPercent, 0, 99, 17);
            ShrinkInt(ref PreserveTopPercent, 0, 99, 0);
            ShrinkDouble(ref Duration, 3, 30, 9);
            ShrinkInt(ref FrameRate, 30, 160, 60);

            // A MaxScreenCount outside 1 to 5, such as 0, falls back to 1.
            ShrinkInt(ref MaxScreenCount, 1, 5, 1);
        }
    }

    public enum CommentEffect
    {
        NoEffect,
        ShadowEffect,
        InkEffect,
        OutlineEffect,
        OutlineAndInkEffect,
        InlineEffect,
    }

    public enum ArrangeMode
    {
        TopFirst,
        Random,
        MiddleFirst,
        BottomFirst
    }
}
