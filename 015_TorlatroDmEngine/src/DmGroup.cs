/*
 * Describes a group that danmaku items can belong to, with a URL, a float time shift, a provider
 * name and an Ignored flag, all settable after construction. The static constructor builds two
 * shared instances, Personal and Default, whose URL and provider text come from StringResolver
 * lookups. Default gets an empty provider. The fields holding them are readonly, but the objects
 * stay mutable, so a change made through either one is seen by every holder.
 */
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    public class DmGroup
    {
        private string _url;
        private float _shift;
        private string _provider;
        private bool _ignored;

        /// <summary>
        /// Ignored stays false here, and the parameterless constructor leaves every field at its
        /// default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DmGroup(string url, float shift, string provider)
        {
            _url = url;
            _shift = shift;
            _provider = provider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DmGroup()
        {
        }

        public string Url { get => _url; set => _url = value; }
        public float Shift { get => _shift; set => _shift = value; }
        public string Provider { get => _provider; set => _provider = value; }
        public bool Ignored { get => _ignored; set => _ignored = value; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DmGroup()
        {
            DmGroup control = new DmGroup()
            {
                Url = StringResolver.Resolve(16),
                Shift = 0f,
                Provider = StringResolver.Resolve(22),
            };
            Personal = control;
            // The same local is reused for the second instance, so Personal must be assigned
            // before this line overwrites it.
            control = new DmGroup()
            {
                Url = StringResolver.Resolve(0),
                Shift = 0f,
                Provider = string.Empty,
            };
            Default = control;
        }
        public readonly static DmGroup Default;
        public readonly static DmGroup Personal;
    }
}
