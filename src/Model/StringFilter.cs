/*
 * Case filters for names: one capitalises each word, the other uppercases only the first
 * character.
 */
#region USING

using System;

#endregion

namespace SharpF2.Model
{
    // http://stackoverflow.com/questions/4135317/make-first-letter-of-a-string-upper-case-with-maximum-performance
    public static class StringFilter
    {
        public static string CapitalizeWords(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            var letters = source.ToCharArray();
            if (letters.Length > 0)
                letters[0] = char.ToUpper(letters[0], System.Globalization.CultureInfo.CurrentCulture);
            // Each character after a non-alphanumeric one is uppercased and every other one
            // lowercased, so "hello wORLD-x" becomes "Hello World-X".
            for (int i = 0; i < letters.Length - 1; i++)
                letters[i + 1] = !char.IsLetterOrDigit(letters[i]) ? char.ToUpper(letters[i + 1], System.Globalization.CultureInfo.CurrentCulture) : char.ToLower(letters[i + 1], System.Globalization.CultureInfo.CurrentCulture);
            return new string(letters);
        }

        public static string FirstLetterUpperCase(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // Lowercasing first leaves only the first character upper, so "hELLO wORLD" becomes
            // "Hello world".
            input = input.ToLower(System.Globalization.CultureInfo.CurrentCulture);
            var letters = input.ToCharArray();
            letters[0] = char.ToUpper(input[0], System.Globalization.CultureInfo.CurrentCulture);
            return new string(letters);
        }
    }
}
