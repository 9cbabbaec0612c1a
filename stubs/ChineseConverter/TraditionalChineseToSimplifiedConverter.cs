// Stand-in for Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter, handed on to
// Microsoft.VisualBasic.Strings.StrConv (the conversion is done by Windows).
using Microsoft.VisualBasic;

namespace Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter
{
    public enum ChineseConversionDirection
    {
        SimplifiedToTraditional,
        TraditionalToSimplified
    }

    public static class ChineseConverter
    {
        public static string Convert(string text, ChineseConversionDirection direction)
        {
            var conversion = direction == ChineseConversionDirection.SimplifiedToTraditional ? VbStrConv.TraditionalChinese : VbStrConv.SimplifiedChinese;
            return Strings.StrConv(text, conversion, 0x0804);
        }
    }
}
