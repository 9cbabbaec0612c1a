/*
 * Turns a string-keyed dictionary into one flat string and back, passing each key and value
 * through EscapeComponent on the way out and UnescapeComponent on the way in. The separator,
 * terminator and escape strings all come from StringResources. The class also gives the current
 * Unix time in whole seconds. The small internal helpers each wrap one library call, and the
 * public methods route resource lookup, string replacement and clock access through them.
 */
namespace KeyValueEncoding
{
    internal static class KeyValueCodec
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string EncodeDictionary(System.Collections.Generic.Dictionary<string, object> values)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each entry is written as escaped key, the resource-42118 separator, escaped value
            // and the resource-15562 terminator, in enumeration order; an empty dictionary gives
            // an empty string.
            foreach (System.Collections.Generic.KeyValuePair<string, object> pair in values)
            {
                string key = EscapeComponent(pair.Key.ToString());
                // Values are stored as their ToString text, so a null value throws
                // NullReferenceException here and the original type is lost on decode.
                string value = EscapeComponent(pair.Value.ToString());
                builder.Append(key + Resources2.StringResources.GetString(42118) + value + Resources2.StringResources.GetString(15562));
            }
            return builder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Collections.Generic.Dictionary<string, object> DecodeDictionary(object text)
        {
            System.Collections.Generic.Dictionary<string, object> result = new System.Collections.Generic.Dictionary<string, object>();
            // Input is split on '/' characters rather than on the terminator string
            // EncodeDictionary appends; a non-string argument throws InvalidCastException at the
            // cast.
            foreach (string part in ((string)text).Split(new char[] { '/' }))
            {
                int separatorIndex = part.IndexOf(Resources2.StringResources.GetString(42118));
                // Parts without the separator (-1) or with an empty key (0) are skipped, so empty
                // trailing parts add nothing.
                if (separatorIndex > 0)
                {
                    string key = part.Substring(0, separatorIndex);
                    // The value starts two characters after the separator's first character,
                    // whatever the separator's length.
                    string value = part.Substring(separatorIndex + 2);
                    // The indexer overwrites, so for duplicate keys the last one wins, and every
                    // value comes back as a string.
                    result[UnescapeComponent(key)] = UnescapeComponent(value);
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string EscapeComponent(object text)
        {
            // Resource 39330 is replaced first, then resource 15562; UnescapeComponent undoes the
            // two steps in the opposite order.
            return (string)ReplaceText(ReplaceText(text, GetSymbol(39330), GetSymbol(42126)), GetSymbol(15562), GetSymbol(42134));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string UnescapeComponent(object text)
        {
            return (string)ReplaceText(ReplaceText(text, GetSymbol(42134), GetSymbol(15562)), GetSymbol(42126), GetSymbol(39330));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static long GetUnixTimestamp()
        {
            System.DateTime now = GetNow().ToUniversalTime();
            // The epoch takes the Kind of the UTC time, so the result counts UTC seconds.
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, now.Kind);
            System.TimeSpan elapsed = Subtract(now, epoch);
            // Convert.ToInt64 rounds to the nearest second, halves going to the even number, so
            // 1.5 seconds gives 2 and 2.5 gives 2.
            return ToInt64(elapsed.TotalSeconds);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSymbol(int id)
        {
            return Resources2.StringResources.GetString(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime GetNow()
        {
            return System.DateTime.Now;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.TimeSpan Subtract(System.DateTime left, System.DateTime right)
        {
            return left - right;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ToInt64(double value)
        {
            return System.Convert.ToInt64(value);
        }
    }
}
