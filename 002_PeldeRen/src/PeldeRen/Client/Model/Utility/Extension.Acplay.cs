/*
 * Scores how alike two strings are and filters a sequence down to one element per key.
 * CalculateSimilarity uppercases both inputs and gets their edit distance from the private
 * LevenshteinDistance. It then turns that distance into a ratio of the longer length. DistinctBy
 * stands alone and streams its results lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeldeRen.Client.Model.Utility
{
    public static class Extensions
    {
        private static int LevenshteinDistance(this string source, string target)
        {
            int sourceLength = source.Length;
            int targetLength = target.Length;
            if (targetLength == 0) return sourceLength;
            if (sourceLength == 0) return targetLength;

            // Cell [i, j] holds the distance between the first i source chars and the first j
            // target chars; the first row and column count pure inserts or deletes.
            int[,] matrix = new int[sourceLength + 1, targetLength + 1];
            for (int row = 1; row <= sourceLength; row++)
            {
                matrix[row, 0] = row;
            }
            for (int column = 1; column <= targetLength; column++)
            {
                matrix[0, column] = column;
            }

            for (int row = 1; row <= sourceLength; row++)
            {
                char sourceChar = source[row - 1];
                for (int column = 1; column <= targetLength; column++)
                {
                    char targetChar = target[column - 1];
                    int cost = sourceChar == targetChar ? 0 : 1;
                    int deletion = matrix[row - 1, column] + 1;
                    int insertion = matrix[row, column - 1] + 1;
                    int substitution = matrix[row - 1, column - 1] + cost;
                    // Takes the cheapest of delete, insert or substitute, so "CAT" against "CUT"
                    // finishes at 1.
                    matrix[row, column] = Math.Min(deletion, Math.Min(insertion, substitution));
                }
            }
            return matrix[sourceLength, targetLength];
        }

        public static double CalculateSimilarity(this string source, string target)
        {
            string srtg = source.ToUpperInvariant();
            string dete = target.ToUpperInvariant();
            int srgLen = srtg.Length;
            int desLen = dete.Length;
            // Either string being empty gives 0.0, even when both are empty.
            if (srgLen == 0 || desLen == 0) return 0.0;

            int stepsToSame = LevenshteinDistance(srtg, dete);
            int maxLength = Math.Max(srgLen, desLen);
            // The distance never exceeds the longer length, so the result stays in 0..1; "KITTEN"
            // against "SITTING" gives (7 - 3) / 7 ≈ 0.571.
            return ((double)(maxLength - stepsToSame)) / maxLength;
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> knownKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // Add returns false for a key already seen, so only the first element with each
                // key is yielded.
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
