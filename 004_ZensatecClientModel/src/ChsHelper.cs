/*
 * Extension methods that convert Chinese text between simplified and traditional script through
 * the Visual Basic StrConv routine.
 */
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public static class ChsHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToSimplified(this string text)
        {
            return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.SimplifiedChinese, 0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToTraditional(this string text)
        {
            // Mirrors ToSimplified and differs only in the conversion flag passed to StrConv.
            return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.TraditionalChinese, 0);
        }
    }
}
