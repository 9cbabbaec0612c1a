/*
 * Event carrying a search keyword and an optional string map, identified to the event base as
 * "SearchEvent".
 */
using Torlatro.EventService;
using System.Collections.Generic;

namespace Search.Events
{
    class KeywordSearchEvent : EventBase
    {
        /// <summary>
        /// Null until SetValueMap is called; GetValueMap returns this same instance, not a copy.
        /// </summary>
        private Dictionary<string, string> valueMap;

        public string Keyword { get; set; }

        public Dictionary<string, string> GetValueMap()
        {
            return valueMap;
        }

        public void SetValueMap(Dictionary<string, string> value)
        {
            valueMap = value;
        }

        public override string Identify { get { return "SearchEvent"; } }

        public KeywordSearchEvent(string keyword)
        {
            Keyword = keyword;
        }

    }
}
