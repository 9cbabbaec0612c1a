using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Zensatec.Player
{
    /// <summary>
    /// 播放器内核接口
    /// </summary>
    public interface IPlayerKernel : IDisposable, IEventBroker
    {
        /// <summary>
        /// 初始化参数
        /// </summary>
        PlayerInitParameter InitializeParameter { get; }

        /// <summary>
        /// 加载媒体文件
        /// </summary>
        /// <param name="filePath">媒体文件路径（支持网络路径）</param>
        void LoadMediaFile(string filePath);

        /// <summary>
        /// 加载网络流
        /// </summary>
        /// <param name="url">任意协议格式的流媒体播放地址</param>
        void LoadNetworkStream(Uri url);

        /// <summary>
        /// 加载字幕文件
        /// </summary>
        /// <param name="subtitleFilePath">字幕文件路径</param>
        void LoadSubtitle(string subtitleFilePath);

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns>是否初始化成功</returns>
        bool Initialize();

        /// <summary>
        /// 播放器内核是否准备就绪
        /// </summary>
        /// <returns>(是否准备就绪，失败原因（如果未准备就绪）)</returns>
        Task<(bool result, string reason)> EnsurePlayerStatus();

        /// <summary>
        /// 获取界面元素
        /// </summary>
        /// <returns>返回界面元素</returns>
        FrameworkElement GetUiElement();

        /// <summary>
        /// 播放文件
        /// </summary>
        void Play();

        /// <summary>
        /// 暂停播放
        /// </summary>
        void Pause();

        /// <summary>
        /// 停止播放
        /// </summary>
        void Stop();
        /// <summary>
        /// Takes the ratio as one double rather than a width and height pair, so a caller with a
        /// 16:9 shape passes the quotient 16/9, about 1.78.
        /// </summary>
        void SetAspectRatio(double ratio);

        /// <summary>
        /// 获取字幕轨道列表，至少包含无字幕轨道，占用0ID
        /// </summary>
        /// <returns>字幕轨道列表</returns>
        List<TrackInfo> GetSubtitleList();

        /// <summary>
        /// 字幕轨道Id
        /// </summary>
        int SubtitleId { get; set; }

        /// <summary>
        /// 播放进度 [0.0 - 1.0]
        /// </summary>
        float Position { get; set; }

        /// <summary>
        /// 音量[0-100]
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// 视频长度
        /// </summary>
        long VideoDuration { get; }

        /// <summary>
        /// 视频分辨率
        /// </summary>
        System.Drawing.Size VideoSize { get; }

        /// <summary>
        /// 播放状态
        /// </summary>
        MediaStatus Status { get; }

        /// <summary>
        /// 是否可以Seek,快进/倒带
        /// </summary>
        bool Seekable { get; }

        /// <summary>
        /// 是否可以暂停
        /// </summary>
        /// <returns>是否可以暂停</returns>
        bool Pausable { get; }

        /// <summary>
        /// 文字轨延时
        /// </summary>
        double SubtitleDelay { get; set; }

        /// <summary>
        /// 音频延时
        /// </summary>
        double AudioDelay { get; set; }

        /// <summary>
        /// 倍速
        /// </summary>
        float PlaybackRate { get; set; }

        /// <summary>
        /// 视频轨道
        /// </summary>
        int VideoTrackIndex { get; set; }

        /// <summary>
        /// 音频轨道
        /// </summary>
        int AudioTrackIndex { get; set; }

        /// <summary>
        /// 是否支持加载外置字幕
        /// </summary>
        bool SupportLoadSubtitle { get; }

        /// <summary>
        /// 获取音轨
        /// </summary>
        /// <returns>音轨集合</returns>
        List<TrackInfo> GetAudioTrackList();

        /// <summary>
        /// 平衡模式
        /// </summary>
        BalanceMode Balance { get; set; }

        /// <summary>
        /// 逐帧播放
        /// </summary>
        void NextFrame();
    }
}
