/*
 * Event object asking for an anime's details by id, with an optional title, image URL, on-air
 * flag, search keyword and a callback that takes a bool.
 */
using System;

namespace Torlatro.EventService.Event
{
    /// <summary>
    /// 显示番剧详细信息
    /// </summary>
    public class ShowBangumiDetailsEvent : EventBase
    {
        public const string IDENTITY = "ShowBangumiDetails";
        
        public override string Identify => IDENTITY;

        /// <summary>
        /// A call with only an id binds here rather than to the longer overload, because C# prefers
        /// the candidate with no omitted optional arguments, so AnimeTitle and ImageUrl stay null
        /// instead of empty.
        /// </summary>
        public ShowBangumiDetailsEvent(int animeId)
        {
            AnimeId = animeId;
        }
        
        public ShowBangumiDetailsEvent(
            int animeId, 
            string animeTitle = "",
            string imageUrl = "",
            bool isOnAir = false,
            string searchKeyword = null, 
            Action<bool> callback = null)
        {
            AnimeId = animeId;
            AnimeTitle = animeTitle;
            ImageUrl = imageUrl;
            IsOnAir = isOnAir;
            this.SearchKeyword = searchKeyword;
            this.ModifiedCallback = callback;
        }

        public int AnimeId { get; set; }
        
        public string AnimeTitle { get; set; }
        
        public string ImageUrl { get; set; }
        
        public bool IsOnAir { get; set; }
        
        public string SearchKeyword { get; set; }

        /// <summary>
        /// Null unless it is passed to the longer constructor or set afterwards.
        /// </summary>
        public Action<bool> ModifiedCallback { get; set; }
    }
}
