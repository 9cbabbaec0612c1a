/*
 * Orders names so that embedded numbers compare by value: each name, with a fixed substring
 * removed, is split into text and digit runs, and a sequence comparer orders the resulting run
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Comparison;

namespace NaturalSort
{
  internal static class NaturalSorter
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> SortNaturally(IEnumerable<string> names)
    {
      return names.OrderBy<string, IEnumerable<string>>((Func<string, IEnumerable<string>>) (str => Regex.Split(str.Replace("弹弹play", ""), @"(\d+)").Select<string, string>((Func<string, string>) (seg =>
      {
        int result;
        // Digit runs are padded to 14 digits so text comparison matches numeric order: "10"
        // becomes 00000000000010 and sorts after the padded "2". Runs too large for int stay as
        // plain text.
        if (int.TryParse(seg, out result))
          return result.ToString("D14");
        return seg;
      }))), (IComparer<IEnumerable<string>>) new SequenceComparer<string>()).ToList<string>();
    }
  }
}
