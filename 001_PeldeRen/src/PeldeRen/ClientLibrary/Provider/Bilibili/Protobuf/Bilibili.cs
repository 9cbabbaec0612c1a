/*
 * Protobuf-net contracts for a reply message: DmSegMobileReply carries a repeated list of
 * DanmakuElem entries, and each entry maps twelve numbered fields onto properties. Deserializing a
 * payload as DmSegMobileReply fills Elems with one element per repeated entry. Both types
 * implement IExtensible, so fields whose tags are not declared here are kept in a per-instance
 * store instead of being dropped.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PeldeRen.ClientLibrary.Provider.Bilibili.Protobuf
{
    [ProtoContract()]
    public class DanmakuElem : IExtensible
    {
        private long _id;
        /// <summary>
        /// The ProtoMember numbers are the wire tags and the Name values only label the schema, so
        /// renumbering a member breaks decoding of existing payloads while renaming it does not.
        /// </summary>
        [ProtoMember(1, Name = "id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _progress;
        [ProtoMember(2, Name = @"progress")]
        public int Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        private int _mode;
        [ProtoMember(3, Name = @"mode")]
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private int _fontsize;
        [ProtoMember(4, Name = @"fontsize")]
        public int Fontsize
        {
            get { return _fontsize; }
            set { _fontsize = value; }
        }

        /// <summary>
        /// Held as uint, so a value with the top bit set, such as 0xFFFFFFFF, reads as 4294967295
        /// rather than as a negative number.
        /// </summary>
        private uint _color;
        [ProtoMember(5, Name = @"color")]
        public uint Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// The "" initializer together with DefaultValue("") means an absent field reads back as ""
        /// rather than null, and an empty string is not written out.
        /// </summary>
        private string _midHash = "";
        [ProtoMember(6)]
        [DefaultValue("")]
        public string midHash
        {
            get { return _midHash; }
            set { _midHash = value; }
        }

        private string _content = "";
        [ProtoMember(7, Name = @"content")]
        [DefaultValue("")]
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        private long _ctime;
        [ProtoMember(8, Name = @"ctime")]
        public long Ctime
        {
            get { return _ctime; }
            set { _ctime = value; }
        }

        private int _weight;
        [ProtoMember(9, Name = @"weight")]
        public int Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        private string _action = "";
        [ProtoMember(10, Name = @"action")]
        [DefaultValue("")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private int _pool;
        [ProtoMember(11, Name = @"pool")]
        public int Pool
        {
            get { return _pool; }
            set { _pool = value; }
        }

        private string _idStr = "";
        [ProtoMember(12)]
        [DefaultValue("")]
        public string idStr
        {
            get { return _idStr; }
            set { _idStr = value; }
        }

        /// <summary>
        /// Store for unknown fields, created lazily; Extensible.GetExtensionObject allocates it
        /// only when createIfMissing is true.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [ProtoContract()]
    public class DmSegMobileReply : IExtensible
    {
        /// <summary>
        /// Because the list is get-only and readonly, protobuf-net appends decoded elements to it;
        /// it is never null, and an empty reply leaves it with zero items.
        /// </summary>
        private readonly List<DanmakuElem> _elems = new List<DanmakuElem>();
        [ProtoMember(1, Name = @"elems")]
        public List<DanmakuElem> Elems
        {
            get { return _elems; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
