/*
 * Extension helpers on ICommentProvider that clean raw comment text. One turns control characters
 * into spaces and trims the result. The other cuts XML text after its last </d> and appends </i>.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Zensatec.Provider
{
    public static class CommentProviderExtension
    {
        /// <summary>
        /// 替换其他低位ASCII字符
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ReplaceLowOrderAsciiCharacters(this ICommentProvider provider, string input)
        {
            var builder = new StringBuilder();
            var lowOrderAscii = input;
            for (int i = 0; i < lowOrderAscii.Length; i++)
            {
                char ch = lowOrderAscii[i];
                int num = ch;
                if ((num >= 0 && num <= 8) || (num >= 11 && num <= 12) || (num >= 14 && num <= 32))
                {
                    builder.Append(" ");
                }
                else
                {
                    builder.Append(ch);
                }
            }
            return builder.ToString().Trim();
        }
        /// <summary>
        /// 修复XMl元素
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FixXmlElement(this ICommentProvider provider, string input)
        {
            if (!input.Contains("</d>"))
            {
                return input;
            }
            // The greedy Singleline match runs across newlines up to the last </d>. For example,
            // "<i><d>a</d>junk" becomes "<i><d>a</d></i>".
            return Regex.Match(input.Trim(), ".+</d>", RegexOptions.Singleline).Value + "</i>";
        }
    }
}
