/*
 * The static constructor fills four static fields from the shared string resources on first use of
 * the class. The order matters: FullAddress appends a second looked-up string to BaseAddress, so
 * BaseAddress must already be set.
 */
namespace Configuration
{
    class ConfigStrings
    {
        public static object BaseAddress;
        public static object FullAddress;
        public static object ExtraValue;
        public static object DefaultName;

        static ConfigStrings()
        {
            BaseAddress = LookUpString(42332);
            FullAddress = string.Concat((string)BaseAddress, LookUpString(42380));
            ExtraValue = LookUpString(42400);
            DefaultName = LookUpString(42478);
        }

        internal static string LookUpString(int id)
        {
            return Resources2.StringResources.GetString(id);
        }
    }
}
