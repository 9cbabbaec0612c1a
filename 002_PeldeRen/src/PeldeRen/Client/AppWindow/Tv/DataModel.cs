/*
 * Plain data holders for a lottery: LotterySettings carries the pick and time modes, a start time,
 * a text filter and a banned-user switch, along with the candidate entries, each a LotteryDanmaku.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PeldeRen.Client.Model;

namespace PeldeRen.Client.AppWindow.Tv
{
    public class LotterySettings
    {
        public PickMode PickMode { get; set; }
        public TimeMode TimeMode { get; set; }
        public DateTime FromTime { get; set; }
        public string Filter { get; set; }
        public bool IgnoreBannedUser { get; set; }
        public List<LotteryDanmaku> UserData { get; set; }

        public LotterySettings()
        {
            // The list starts empty rather than null, so callers can add entries at once.
            UserData = new List<LotteryDanmaku>();
        }
    }

    public class LotteryDanmaku
    {
        public long Cid { get; set; }
        public string UserId { get; set; }
        public DateTime CreatedTime { get; set; }
        public string Message { get; set; }

        public LotteryDanmaku()
        {
        }
    }
}
