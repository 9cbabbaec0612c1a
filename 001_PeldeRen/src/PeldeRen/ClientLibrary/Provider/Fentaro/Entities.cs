using System.Collections.Generic;
//This file contains Entity definitions for the Fentaro video source

namespace PeldeRen.ClientLibrary.Provider.Fentaro
{
    /// <summary>
    /// http://www.FentaRo.tv/api/player/getByKey?keyId=<弹幕id>.json
    /// </summary>
    public class FentaroDanmuResponse
    {
        //弹幕列表
        public FentaroDanmuItem[] danmakus { get; set; }
    }

    /// <summary>
    /// http://www.FentaRo.tv/api/player/getByKey?keyId=<弹幕id>.json
    /// </summary>
    public class FentaroDanmuItem
    {
        // 弹幕Id，由1开始
        public long danmakuId { get; set; }
        // 弹幕颜色，Rgb色，先B，再G，再R。 0xffffff 为白
        public int color { get; set; }
        // 弹幕类型， 1为滚动，7为高级（暂无法显示），4底端，5为顶端，6反方向弹幕（反向运动的滚动弹幕）
        public int danmakuType { get; set; }
        //弹幕发送时间，单位为ms
        public long createTime { get; set; }
        //发送人uid
        public long userId { get; set; }
        //弹幕内容
        public string body { get; set; }
        //弹幕模式，1:滚动 4:下 5:顶
        public int mode { get; set; }
        //弹幕位置：滚动弹幕为滚动距离，底部等弹幕为停留距离，单位均为ms
        public long position { get; set; }
    }
    /// <summary>
    /// Despite its plural name, this type holds a single part; FentaroNormalVideoInfo.videoList
    /// collects them. Its index starts at 0, whereas a danmaku's danmakuId starts at 1, so the two
    /// numbering schemes should not be mixed. Rename or reshape this type only together with the
    /// response's JSON field names, since deserialization matches properties by name.
    /// </summary>
    public class VideoList
    { 
        //ac_danmaku使用的分P索引，从0开始
        public int index { get; set; }
        //分P标题
        public string title { get; set; }
        //视频id
        public int id { get; set; }   
    }
    //通过Acfun API获取到的视频信息
    public class FentaroNormalVideoInfo
    {
        //分P标题等信息
        public List<VideoList> videoList { get; set; }
        //视频id
        public int id { get; set; }
    }
}
