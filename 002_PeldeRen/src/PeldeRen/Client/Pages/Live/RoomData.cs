/*
 * Holds a live room response: BiliRoomRoot wraps a numeric code and a message around one RoomData,
 * whose public get/set properties carry user, room and anchor fields with no logic of their own.
 */
using System;
using System.Collections.Generic;

namespace PeldeRen.Client.Pages.Live
{
    public class RoomData
    {
        public int UID { get; set; }
        public int IS_NEWBIE { get; set; }
        public int ISATTENTION { get; set; }
        public int ISADMIN { get; set; }
        public int ISANCHOR { get; set; }
        public int ISGETREGSILVER { get; set; }
        public int VIP { get; set; }
        public int VIP_TIPS { get; set; }
        public int SILVER { get; set; }
        public int GOLD { get; set; }
        public int BLOCK_TYPE { get; set; }
        public int BLOCK_TIME { get; set; }
        public string UNAME { get; set; }
        public int MASTERID { get; set; }
        public string ANCHOR_NICK_NAME { get; set; }
        public int ROOMID { get; set; }
        public string _status { get; set; }
        public string LIVE_STATUS { get; set; }
        public int AREAID { get; set; }
        public int BACKGROUND_ID { get; set; }
        public string ROOMTITLE { get; set; }
        public string COVER { get; set; }
        public int LIVE_TIMELINE { get; set; }
        public int FANS_COUNT { get; set; }
        /// <summary>
        /// Null until assigned, since no property in this class has an initializer.
        /// </summary>
        public List<GIFTTOP> GIFT_TOP { get; set; }
        public int RCOST { get; set; }
        /// <summary>
        /// Entries are untyped Object values, so a reader must cast or inspect each one.
        /// </summary>
        public List<Object> MEDAL { get; set; }
        public bool IS_STAR { get; set; }
        /// <summary>
        /// Also untyped, like MEDAL.
        /// </summary>
        public List<Object> USER_LEVEL { get; set; }
        public int starRank { get; set; }
    }

    public class BiliRoomRoot
    {
        public int code { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// The single room payload, which also stays null until set.
        /// </summary>
        public RoomData data { get; set; }
    }

}
