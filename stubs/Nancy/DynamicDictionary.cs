// Stand-in for Nancy's DynamicDictionary and DynamicDictionaryValue: route captures, query and
// form values read as members or by key, with HasValue, Value, conversions and comparison.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace Nancy
{
    public class DynamicDictionary : DynamicObject, IEnumerable<string>
    {
        private readonly Dictionary<string, DynamicDictionaryValue> dictionary =
            new Dictionary<string, DynamicDictionaryValue>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A missing key gives a value whose HasValue is false.</summary>
        public dynamic this[string name]
        {
            // Keys are matched case-insensitively but otherwise as given; Nancy also drops hyphens
            // from keys, so "user-id" and "userid" are one key there but two here, and this stub's
            // indexer has no setter, unlike Nancy's.
            get { return dictionary.TryGetValue(name, out var value) ? value : new DynamicDictionaryValue(null); }
        }

        internal void Add(string name, object value)
        {
            dictionary[name] = new DynamicDictionaryValue(value);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return dictionary.Keys;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return dictionary.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DynamicDictionaryValue : DynamicObject
    {
        private readonly object value;

        public DynamicDictionaryValue(object value)
        {
            this.value = value;
        }

        public bool HasValue => value != null;

        public object Value => value;

        public static implicit operator string(DynamicDictionaryValue dynamicValue)
        {
            return dynamicValue.value?.ToString();
        }

        public static implicit operator int(DynamicDictionaryValue dynamicValue)
        {
            return dynamicValue.HasValue ? Convert.ToInt32(dynamicValue.value, CultureInfo.InvariantCulture) : 0;
        }

        public static implicit operator long(DynamicDictionaryValue dynamicValue)
        {
            return dynamicValue.HasValue ? Convert.ToInt64(dynamicValue.value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// Unlike Nancy, which compares the held value with Equals as it is, this stub first
        /// converts it to the other side's type, so a captured "5" equals 5 here but not in Nancy.
        /// </summary>
        public static bool operator ==(DynamicDictionaryValue dynamicValue, object compareValue)
        {
            if (dynamicValue?.value == null || compareValue == null)
            {
                return dynamicValue?.value == null && compareValue == null;
            }
            return dynamicValue.TryConvertTo(compareValue.GetType(), out var converted) && converted.Equals(compareValue);
        }

        public static bool operator !=(DynamicDictionaryValue dynamicValue, object compareValue)
        {
            return !(dynamicValue == compareValue);
        }

        public static bool operator ==(object compareValue, DynamicDictionaryValue dynamicValue)
        {
            return dynamicValue == compareValue;
        }

        public static bool operator !=(object compareValue, DynamicDictionaryValue dynamicValue)
        {
            return !(dynamicValue == compareValue);
        }

        public override bool Equals(object obj)
        {
            return this == (obj is DynamicDictionaryValue other ? other.value : obj);
        }

        public override int GetHashCode()
        {
            return value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return value?.ToString();
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            return TryConvertTo(binder.Type, out result);
        }

        private bool TryConvertTo(Type type, out object result)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            result = null;
            if (value == null)
            {
                // Null converts to reference and nullable types only.
                return !type.IsValueType || target != type;
            }
            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                var text = value.ToString();
                result = target == typeof(Guid) ? Guid.Parse(text)
                    : target.IsEnum ? Enum.Parse(target, text, true)
                    : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is ArgumentException || exception is OverflowException)
            {
                return false;
            }
        }
    }
}
