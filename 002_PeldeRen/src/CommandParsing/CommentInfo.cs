/*
 * Turns one JSON message text into a record of title, subtitle, kind, flags and numeric values.
 * The constructor reads `messageLevel` to choose the layout: level 1 is a JSON array and level 2
 * is a JSON object with a type member. For level 2, that type string is compared against resource
 * strings to pick an `ItemKind` and decide which fields to fill. All parsing, token lookup and
 * resource lookup go through the small static helpers at the end, which cast their `Object`
 * arguments. Fields with private setters are set only during construction, while level, owner,
 * flags, data and path stay writable afterwards.
 */
using Newtonsoft.Json.Linq;
using System;
namespace CommandParsing
{
    class CommentInfo
    {
        private String title;
        private String subtitle;
        private ItemKinds.ItemKind kind;
        private String caption;
        private String source;
        private String target;
        private String owner;
        private Boolean isEnabled;
        private Boolean isActive;
        private String data;
        private String path;
        private Int32 level;
        /// <summary>
        /// Assigned only in the constructor. `Depth`, `Color`, `Duration` and `Value` keep their
        /// defaults of 0 or null unless the level-2 branch at the third type match fills them.
        /// </summary>
        public readonly long Time;
        public readonly int Index;
        public readonly int Depth;
        public readonly int Color;
        public readonly long Duration;
        public readonly Object Value;
        public Int32 GetLevel() => level;
        public void SetLevel(Int32 a) => level = a;
        public String GetTitle() => title;
        private void SetTitle(String a) => title = a;
        public String GetSubtitle() => subtitle;
        private void SetSubtitle(String a) => subtitle = a;
        public ItemKinds.ItemKind GetKind() => kind;
        private void SetKind(ItemKinds.ItemKind a) => kind = a;
        public String GetCaption() => caption;
        private void SetCaption(String a) => caption = a;
        public String GetSource() => source;
        private void SetSource(String a) => source = a;
        public String GetTarget() => target;
        private void SetTarget(String a) => target = a;
        public String GetOwner() => owner;
        public void SetOwner(String a) => owner = a;
        public Boolean GetIsEnabled() => isEnabled;
        public void SetIsEnabled(Boolean a) => isEnabled = a;
        public Boolean GetIsActive() => isActive;
        public void SetIsActive(Boolean a) => isActive = a;
        public String GetData() => data;
        public void SetData(String a) => data = a;
        public String GetPath() => path;
        public void SetPath(String a) => path = a;
        /// <summary>
        /// Only levels 1 and 2 are accepted; any other value throws after `Abort`, `Path` and
        /// `Level` have already run.
        /// </summary>
        public CommentInfo(String text, long time, Int32 messageLevel = 1)
        {
            // Runs before any parsing, so it also runs for input that later throws.
            Abort();
            // Defaults to 1 and is overwritten only in the level-2 branch that reads the nested
            // array.
            Index = 1;
            Time = time;
            SetPath(text);
            SetLevel(messageLevel);
            if (messageLevel == 1)
            {
                // For the text ["a","b",["c","d"]], the title becomes "b" (element 1) and the
                // subtitle becomes "d" (element 1 of element 2). Missing indexes throw.
                var array = (Newtonsoft.Json.Linq.JArray)ParseArray(text);
                SetTitle(GetItem(array, 1).ToString());
                SetSubtitle(GetToken(GetItem(array, 2), 1).ToString());
                SetKind(ItemKinds.ItemKind.Comment);
                return;
            }
            if (messageLevel != 2)
            {
                throw new Exception((String)GetText(41744));
            }
            var obj = (Newtonsoft.Json.Linq.JObject)ParseObject(text);
            // A missing member yields null from the `JObject` indexer, so the following `ToString`
            // throws.
            var type = GetMember(obj, GetText(41502)).ToString();
            if (AreEqual(type, GetText(41512)))
            {
                SetKind(ItemKinds.ItemKind.Reverse);
                SetData(GetMember(obj, GetText(41628)).ToString());
            }
            else if (AreEqual(type, GetText(41524)))
            {
                SetKind(ItemKinds.ItemKind.Advanced);
                SetData(GetMember(obj, GetText(41628)).ToString());
            }
            else if (AreEqual(type, GetText(41546)))
            {
                // This member is an array: element 0 is an array holding numbers at positions 1,
                // 2, 3, 4 and 7, and element 2 holds the subtitle at position 1 and two flags at
                // positions 2 and 3.
                SetTitle(GetToken(GetMember(obj, GetText(41644)), 1).ToString());
                SetSubtitle(GetToken(GetToken(GetMember(obj, GetText(41644)), 2), 1).ToString());
                // A flag is true only when its text equals resource string 13104; the `Bottom`
                // branch uses the same comparison.
                SetIsEnabled(AreEqual(GetToken(GetToken(GetMember(obj, GetText(41644)), 2), 2).ToString(), GetText(13104)));
                SetIsActive(AreEqual(GetToken(GetToken(GetMember(obj, GetText(41644)), 2), 3).ToString(), GetText(13104)));
                Index = ToInt(GetToken(GetToken(GetMember(obj, GetText(41644)), 0), 1));
                Depth = ToInt(GetToken(GetToken(GetMember(obj, GetText(41644)), 0), 2));
                Color = ToInt(GetToken(GetToken(GetMember(obj, GetText(41644)), 0), 3));
                Duration = ToLong(GetToken(GetToken(GetMember(obj, GetText(41644)), 0), 4));
                Value = GetToken(GetToken(GetMember(obj, GetText(41644)), 0), 7).ToString();
                SetKind(ItemKinds.ItemKind.Comment);
            }
            else if (AreEqual(type, GetText(41568)))
            {
                SetKind(ItemKinds.ItemKind.Scroll);
                SetSource(GetToken(GetMember(obj, GetText(41656)), GetText(41668)).ToString());
                SetCaption(GetToken(GetMember(obj, GetText(41656)), GetText(41688)).ToString());
                SetOwner(GetToken(GetMember(obj, GetText(41656)), GetText(41702)).ToString());
                SetTarget(GetToken(GetMember(obj, GetText(41656)), GetText(41716)).ToString());
            }
            else if (AreEqual(type, GetText(41590)))
            {
                SetKind(ItemKinds.ItemKind.Top);
            }
            else if (AreEqual(type, GetText(41610)))
            {
                SetKind(ItemKinds.ItemKind.Bottom);
                SetSubtitle(GetToken(GetMember(obj, GetText(41656)), GetText(41688)).ToString());
                // `IsActive` is always true for this kind, regardless of the input.
                SetIsActive(true);
                SetIsEnabled(AreEqual(GetToken(GetMember(obj, GetText(41656)), GetText(41726)).ToString(), GetText(13104)));
            }
            else
            {
                // An unmatched type leaves only `Path`, `Level` and the default `Index` of 1 set.
                SetKind(ItemKinds.ItemKind.Other);
            }
        }
        internal static void Abort() => Account.Startup.Bootstrapper2.Warmup();
        internal static Object ParseArray(Object a) => JArray.Parse((string)a);
        internal static Object GetItem(Object a, Int32 b) => ((JArray)a)[b];
        /// <summary>
        /// The key is an int for arrays and a string for objects; the `JToken` indexer picks the
        /// meaning.
        /// </summary>
        internal static Object GetToken(Object a, Object b) => ((JToken)a)[b];
        internal static Object ParseObject(Object a) => JObject.Parse((string)a);
        internal static Object GetText(Int32 a) => Resources2.StringResources.GetString(a);
        internal static Object GetMember(Object a, Object b) => ((JObject)a)[(String)b];
        /// <summary>
        /// Both sides are cast to `String` and compared by value, so passing a non-string throws
        /// `InvalidCastException`.
        /// </summary>
        internal static Boolean AreEqual(Object a, Object b) => ((String)a)==((String)b);
        /// <summary>
        /// `Convert` throws when the token cannot be converted or the number does not fit in 32
        /// bits.
        /// </summary>
        internal static Int32 ToInt(Object a) => System.Convert.ToInt32(a);
        internal static long ToLong(Object a) => System.Convert.ToInt64(a);
    }
}
