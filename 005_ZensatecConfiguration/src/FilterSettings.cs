/*
 * Holds the comment filter switches, the filter download schedule and two FilterItem arrays, all
 * written as XML elements named after the fields, with no value checks.
 */
using System;
using System.Xml.Serialization;
using Zensatec.Entity;

namespace Zensatec.Configuration
{
    [Serializable]
    public class FilterSettings : ConfigurationBase
    {
        public bool DisableOfficialFilter;
        public bool SysFilterNormal;
        public bool SysFilterBottom;
        public bool SysFilterTop;
        public bool SysFilterColor;
        public bool AdvFilterMultipleInShortTime;
        public bool AdvFilterUserDuplicate;
        public bool AdvFilterLowQualityUser;
        public bool AdvFilterEmoji;
        public string LastDownload = "2013-01-01";
        public int DownloadFilterLoopDays = 3;

        /// <summary>
        /// Both arrays start empty rather than null, so a newly created object can be enumerated
        /// without a null check.
        /// </summary>
        public FilterItem[] OfficialFilter = new FilterItem[0];

        public FilterItem[] CustomFilter = new FilterItem[0];

    }
}
