/*
 * Scores how alike two strings are. Work counts insertions, deletions, substitutions and swaps of
 * adjacent characters, and Search turns that count into a score up to 1, which it compares against
 * a threshold.
 */
using System;

namespace telrizo.FOMO.Core
{
    public class LevenshteinDistance
    {

        /// <summary>
        /// Compute the distance between two strings.
        /// </summary>
        public static bool Search(string word, string property, double fuzzyness, out double score)
        {
            int d = Work(word, property);
            var l = Math.Max(word.Length,property.Length);
            // The distance is divided by the longer length, so "ab" and "ba" (distance 1) score
            // 0.5 and pass a fuzzyness of 0.4. Two empty strings give 0/0, a NaN score and false.
            score = 1 - ((double)d / (double)l);
            return score > fuzzyness;
        }

        private static int Work(string src, string dest)
        {
            int[,] d = new int[src.Length + 1, dest.Length + 1];
            int i, j, cost;
            char[] str1 = src.ToCharArray();
            char[] str2 = dest.ToCharArray();

            for (i = 0; i <= str1.Length; i++)
            {
                d[i, 0] = i;
            }
            for (j = 0; j <= str2.Length; j++)
            {
                d[0, j] = j;
            }
            for (i = 1; i <= str1.Length; i++)
            {
                for (j = 1; j <= str2.Length; j++)
                {
                    if (str1[i - 1] == str2[j - 1])
                        cost = 0;
                    else
                        cost = 1;
                    d[i, j] =
                        Math.Min(
                            d[i - 1, j] + 1,                 // Deletion
                            Math.Min(
                                d[i, j - 1] + 1,             // Insertion
                                d[i - 1, j - 1] + cost));    // Substitution

                    // A swap of two adjacent characters costs one edit instead of two: for "ab"
                    // against "ba" this lowers d[2,2] from 2 to d[0,0] + 1 = 1.
                    if (i > 1 && j > 1 && str1[i - 1] ==
                        str2[j - 2] && str1[i - 2] == str2[j - 1])
                    {
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + cost);
                    }
                }
            }

            return d[str1.Length, str2.Length];
        }
    }
}
