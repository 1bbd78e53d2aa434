/*
 * Title-cases a string: the first character and any character after a space or hyphen are
 * upper-cased, and all others are lower-cased.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class StringExtensions
{
    internal static string ToProper(this string s)
    {
        return new string(CharsToTitleCase(s).ToArray());
    }
    private static IEnumerable<char> CharsToTitleCase(this string s)
    {
        bool newWord = true;
        foreach (char c in s)
        {
            yield return newWord ? char.ToUpper(c) : char.ToLower(c);
            newWord = false;
            // Checked after yielding, so the delimiter itself is unchanged and "jean-luc" becomes
            // "Jean-Luc".
            if (c == ' ' || c == '-')
                newWord = true;
        }
    }
}
