/*
 * Holds one danmaku entry: id, user, time, mode, colour, size, timestamp, pool and message.
 * XmlSerializer writes these as attributes, with the message as element text. Equals and
 * GetHashCode use the same nine fields and leave out Group, so items with the same content from
 * different groups compare equal. HashString stays null until CalculateHash is called, and it is
 * not recomputed when fields change later.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    public class DmItem
    {
        private long _id;
        private float _time;
        private string _userId;
        private TextMode _mode = TextMode.Normal;
        /// <summary>
        /// These initial values remain when an XML attribute for Color or Size is absent, because
        /// XmlSerializer sets only the attributes it finds.
        /// </summary>
        private int _color = 0xFFFFFF;
        private int _size = 25;
        private double _timestamp;
        private int _pool;
        private string _message;
        private DmGroup _group;
        private string _hashString;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool Equals(DmItem other)
        {
            // The strings compare by value with ==. The float and double fields use Equals, so two
            // NaN times count as equal, which == would reject.
            return _id == other._id && _userId == other._userId && _time.Equals(other._time) && _mode == other._mode &&
                   _color == other._color && _size == other._size && _timestamp.Equals(other._timestamp) &&
                   _pool == other._pool && _message == other._message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow. For example, an id of 1 starts
            // the hash at 1, then 1*397 is XORed with the user-id hash.
            unchecked
            {
                var hashCode = _id.GetHashCode();
                hashCode = (hashCode * 397) ^ (_userId != null ? _userId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _time.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)_mode;
                hashCode = (hashCode * 397) ^ _color;
                hashCode = (hashCode * 397) ^ _size;
                hashCode = (hashCode * 397) ^ _timestamp.GetHashCode();
                hashCode = (hashCode * 397) ^ _pool;
                hashCode = (hashCode * 397) ^ (_message != null ? _message.GetHashCode() : 0);
                return hashCode;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DmItem()
        {
        }
        [XmlAttribute] public long ID { get => _id; set => _id = value; }
        [XmlAttribute] public string UserID { get => _userId; set => _userId = value; }
        [XmlAttribute] public float Time { get => _time; set => _time = value; }
        [XmlAttribute] public TextMode Mode { get => _mode; set => _mode = value; }
        [XmlAttribute] public int Color { get => _color; set => _color = value; }
        [XmlAttribute] public int Size { get => _size; set => _size = value; }
        [XmlAttribute] public double Timestamp { get => _timestamp; set => _timestamp = value; }
        [XmlAttribute] public int Pool { get => _pool; set => _pool = value; }
        [XmlAttribute] public string Provider => Group?.Provider;
        [XmlText] public string Message { get => _message; set => _message = value; }
        [XmlIgnore] public DmGroup Group { get => _group; set => _group = value; }
        /// <summary>
        /// Only CalculateHash assigns this value.
        /// </summary>
        [XmlIgnore] public string HashString { get => _hashString; private set => _hashString = value; }
        [XmlIgnore]
        private float _cachedLength;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must match, so an instance of a derived type never equals a plain
            // DmItem even when every field matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((DmItem)obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateHash()
        {
            using (var md5 = MD5.Create())
            {
                // The nine fields are joined with commas in the same order Equals uses, and Group
                // is left out. A null user id or message becomes empty text.
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes($"{_id},{_userId},{_time},{(int)_mode},{_color},{_size},{_timestamp},{_pool},{_message}"));
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, which gives a
                // 32-character string.
                HashString = string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }
    }
}
