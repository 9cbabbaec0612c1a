// Stand-in for Chinese.ChineseConverter, handed on to Microsoft.VisualBasic.Strings.StrConv (the conversion is done by Windows).
using Microsoft.VisualBasic;

namespace Chinese
{
    public static class ChineseConverter
    {
        public static string ToTraditional(string text)
        {
            return Strings.StrConv(text, VbStrConv.TraditionalChinese, 0x0804);
        }
    }
}
