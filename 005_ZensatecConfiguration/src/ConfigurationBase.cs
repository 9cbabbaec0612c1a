/*
 * Base of the settings types that ConfigurationManager handles. It carries a Version written as an
 * attribute on the root element, a ValidateValues hook, and helpers that reset a value to its
 * default when it falls outside an inclusive range.
 */
using System;
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    [Serializable]
    public class ConfigurationBase
    {
        [XmlAttribute("Version")]
        public int Version = 1;

        public virtual void ValidateValues()
        {
        }

        protected static void ShrinkInt(ref int value, int min, int max, int def)
        {
            if (value < min || value > max)
            {
                value = def;
            }
        }

        protected static void ShrinkFloat(ref float value, float min, float max, float def)
        {
            if (value < min || value > max)
            {
                value = def;
            }
        }

        protected static void ShrinkDouble(ref double value, double min, double max, double def)
        {
            // NaN compares false against both bounds, so a NaN double or float passes through
            // unchanged.
            if (value < min || value > max)
            {
                value = def;
            }
        }
    }
}
