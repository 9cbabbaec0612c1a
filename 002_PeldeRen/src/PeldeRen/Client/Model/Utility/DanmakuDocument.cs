using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Torlatro.DmEngine;

namespace PeldeRen.Client.Model.Utility
{
    /// <summary>
    /// The element names here and on each property form the file format, so renaming an attribute
    /// string changes the output that other readers depend on.
    /// </summary>
    [XmlRoot(ElementName = "i")]
    public class DanmakuDocument
    {
        private string _chatserver;

        [XmlElement(ElementName = "chatserver")]
        public string Chatserver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _chatserver;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _chatserver = value;
            }
        }

        private string _chatid;

        [XmlElement(ElementName = "chatid")]
        public string Chatid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _chatid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _chatid = value;
            }
        }

        private string _mission;

        [XmlElement(ElementName = "mission")]
        public string Mission
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _mission;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _mission = value;
            }
        }

        private string _maxlimit;

        [XmlElement(ElementName = "maxlimit")]
        public string Maxlimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _maxlimit;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _maxlimit = value;
            }
        }

        private string _source;

        [XmlElement(ElementName = "source")]
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _source = value;
            }
        }

        private string _ds;

        /// <summary>
        /// The property is named StartStamp, but it is written and read as the element "ds".
        /// </summary>
        [XmlElement(ElementName = "ds")]
        public string StartStamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ds;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _ds = value;
            }
        }

        private string _de;

        /// <summary>
        /// The property is named EndStamp, but it is written and read as the element "de".
        /// </summary>
        [XmlElement(ElementName = "de")]
        public string EndStamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _de;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _de = value;
            }
        }

        private string _max_count;

        [XmlElement(ElementName = "max_count")]
        public string Max_count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _max_count;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _max_count = value;
            }
        }

        private List<DanmakuEntry> _d;

        /// <summary>
        /// An XmlElement on a list makes XmlSerializer write each entry as its own repeated "d"
        /// element directly under the root, with no wrapping list element. If the list is empty, no
        /// "d" elements appear at all.
        /// </summary>
        [XmlElement(ElementName = "d")]
        public List<DanmakuEntry> Danmakus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _d;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _d = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build this type, so removing
        /// this constructor breaks serialization. Every field starts out null, and XmlSerializer
        /// leaves out null string elements, so a field that is never set does not appear in the
        /// output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DanmakuDocument()
        {
        }
    }
}
