/*
 * Splits a string into upper-case tokens at the punctuation characters it contains, returning an
 * empty array for null input.
 */
using System;
using System.Linq;

namespace Cenovka.Utilities
{
    public static class StringExtensions
    {
        public static string[] TokenizeStringToUpperCaseOrEmptyDefault(this string stringToTokenize, bool? matchOnlyExactEAN = true)
        {
            if (matchOnlyExactEAN != true)
                stringToTokenize = stringToTokenize?.TrimStart('0');

            string capitalizedStr = stringToTokenize?.ToUpper();
            char[]? punctuationsByStr = capitalizedStr?.ToCharArray().Where(char.IsPunctuation).Distinct().ToArray();
            // With no punctuation the separator array is empty, so Split falls back to whitespace:
            // "ab cd" gives ["AB","CD"], while "ab-cd ef" gives ["AB","CD EF"].
            string[]? result = capitalizedStr?.Split(punctuationsByStr ?? new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            return result ?? new string[0];

        }
    }    
}
