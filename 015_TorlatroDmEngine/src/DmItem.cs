using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// One comment in XML-serializable form. Public read/write properties become attributes, and
    /// Message becomes the element text.
    /// </summary>
    public class DmItem
    {
        private long _id;
        private string _userId;
        private TextMode _mode;
        private int _color;
        private int _size;
        private double _timestamp;
        private int _pool;
        private string _message;
        private DmGroup _group;
        private string _hashString;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool Equals(DmItem other)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DmItem()
        {
        }
        /// <summary>
        /// XmlSerializer needs the public parameterless constructor above to rebuild items from
        /// XML.
        /// </summary>
        [XmlAttribute] public long ID { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public string UserID { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public float Time { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public TextMode Mode { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public int Color { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public int Size { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public double Timestamp { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        [XmlAttribute] public int Pool { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        /// <summary>
        /// Get-only, so XmlSerializer does not write or read it; it is not part of the stored XML.
        /// </summary>
        [XmlAttribute] public string Provider { [MethodImpl(MethodImplOptions.NoInlining)] get => default; }
        [XmlText] public string Message { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        /// <summary>
        /// Not serialized, so items read back from XML come without a group and must be assigned
        /// one again.
        /// </summary>
        [XmlIgnore] public DmGroup Group { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        /// <summary>
        /// Only code inside the class can set this, through CalculateHash, so callers cannot change
        /// it directly.
        /// </summary>
        [XmlIgnore] public string HashString { [MethodImpl(MethodImplOptions.NoInlining)] get => default; [MethodImpl(MethodImplOptions.NoInlining)] private set { } }
        /// <summary>
        /// Marked ignored so the cached length is never stored in the XML.
        /// </summary>
        [XmlIgnore]
        private float _cachedLength;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateHash()
        {
        }
    }
}
