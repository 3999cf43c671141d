/*
 * Matches a whole text against a '*' and '?' pattern in one greedy scan; on a mismatch it
 * backtracks to the last '*' instead of recursing.
 */
using System;

namespace Core
{
    internal class WildcardMatcher
    {
        /// <summary>
        /// '*' matches any run of characters (also none) and '?' exactly one; other characters
        /// must match exactly, over the whole text.
        /// </summary>
        internal static bool IsMatch(string pattern, string text)
        {
            int p = 0, t = 0, star = -1, mark = 0;
            while (t < text.Length)
            {
                if (p < pattern.Length && (pattern[p] == '?' || pattern[p] == text[t]))
                {
                    p++;
                    t++;
                }
                else if (p < pattern.Length && pattern[p] == '*')
                {
                    // Remembers the star and the text position, so a later mismatch can retry from
                    // here.
                    star = p++;
                    mark = t;
                }
                else if (star != -1)
                {
                    // The last star takes one more character. For example, with "a*c" on "abbc" it
                    // takes "b", then "bb".
                    p = star + 1;
                    t = ++mark;
                }
                else
                {
                    return false;
                }
            }
            // Stars left at the end of the pattern match the empty rest, so "ab*" matches "ab".
            while (p < pattern.Length && pattern[p] == '*')
            {
                p++;
            }
            return p == pattern.Length;
        }
    }
}
