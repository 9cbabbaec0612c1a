#pragma warning disable 1591

namespace PeldeRen.Client.Pages
{
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlRootAttribute("SearchCondition", Namespace="")]
    public class SearchConditionResult {
        private string[] keywords;

        private int? teamId;

        /// <summary>
        /// On the wire the keywords appear as one Keywords element wrapping a Keyword child per
        /// array entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("Keywords")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Keyword")]
        public string[] Keywords {
            get {
                return this.keywords;
            }
            set {
                this.keywords = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TeamId")]
        public int? TeamId {
            get {
                return this.teamId;
            }
            set {
                this.teamId = value;
            }
        }
    }
}
