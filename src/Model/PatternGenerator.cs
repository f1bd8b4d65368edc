/*
 * Builds an input regex and an output pattern from a list of names: the parts that change from
 * one name to another, and the numbers, become named groups; the rest stays literal.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace SharpF2.Model
{
    public static class PatternGenerator
    {
        #region ============================== METHODS =========================

        /// <summary>
        /// Key is the anchored regex that matches every name, Value the output pattern that rebuilds
        /// each name from the groups of that regex. Group names avoid the reserved identifiers,
        /// which are in use on the other side. An empty list gives two empty patterns.
        /// </summary>
        public static KeyValuePair<string, string> GetPattern(IEnumerable<string> names, IEnumerable<string> reservedIdentifiers)
        {
            var nameRuns = names.Select(GetRuns).ToList();
            if (nameRuns.Count == 0)
                return new KeyValuePair<string, string>(string.Empty, string.Empty);

            var usedNames = new HashSet<string>(reservedIdentifiers ?? Enumerable.Empty<string>());
            var regex = new StringBuilder("^");
            var output = new StringBuilder();
            var first = nameRuns[0];

            // Names of different shapes have no common parts: each whole name is one group.
            if (nameRuns.Any(runs => !SameShape(runs, first)))
            {
                var groupName = GetGroupName("Name", usedNames);
                regex.Append("(?<" + groupName + ">.*)");
                output.Append("${" + groupName + "}");
            }
            else
            {
                for (var i = 0; i < first.Count; i++)
                {
                    var text = first[i];
                    var kind = GetKind(text[0]);
                    // '#' and '$' of a literal would be read as the file index or an identifier in
                    // the output pattern, so such a part becomes a group too.
                    if (kind == RunKind.Digits || nameRuns.Any(runs => runs[i] != text)
                        || text.IndexOfAny(new[] { '#', '$' }) >= 0)
                    {
                        var groupName = GetGroupName(kind.ToString(), usedNames);
                        regex.Append("(?<" + groupName + ">" + RunPatterns[(int)kind] + ")");
                        output.Append("${" + groupName + "}");
                    }
                    else
                    {
                        regex.Append(Regex.Escape(text));
                        output.Append(text);
                    }
                }
            }

            regex.Append("$");
            return new KeyValuePair<string, string>(regex.ToString(), output.ToString());
        }

        /// <summary>
        /// The first name of the form prefix + number that is not used yet; it is marked as used.
        /// </summary>
        private static string GetGroupName(string prefix, HashSet<string> usedNames)
        {
            var number = 1;
            while (usedNames.Contains(prefix + number))
                number++;

            usedNames.Add(prefix + number);
            return prefix + number;
        }

        private static RunKind GetKind(char c)
        {
            if (char.IsDigit(c))
                return RunKind.Digits;
            return char.IsLetter(c) ? RunKind.Letters : RunKind.Other;
        }

        /// <summary>
        /// Cuts a name into runs of digits, runs of letters and single other characters, e.g.
        /// "IMG_0001.jpg" into "IMG", "_", "0001", ".", "jpg".
        /// </summary>
        private static List<string> GetRuns(string name)
        {
            var runs = new List<string>();
            var start = 0;
            for (var i = 1; i <= name.Length; i++)
            {
                var kind = GetKind(name[start]);
                if (i < name.Length && kind != RunKind.Other && GetKind(name[i]) == kind)
                    continue;

                runs.Add(name.Substring(start, i - start));
                start = i;
            }
            return runs;
        }

        private static bool SameShape(List<string> a, List<string> b)
        {
            return a.Count == b.Count && a.Select((run, i) => GetKind(run[0]) == GetKind(b[i][0])).All(same => same);
        }

        #endregion

        #region ============================== TYPES ===========================

        /// <summary>
        /// The kinds of run; the names start the group names of their runs.
        /// </summary>
        private enum RunKind
        {
            Digits,
            Letters,
            Other
        }

        /// <summary>
        /// What a group of each kind matches, in the order of RunKind: the same characters that
        /// char.IsDigit and char.IsLetter accept, and one other character.
        /// </summary>
        private static readonly string[] RunPatterns = { @"\d+", @"\p{L}+", @"[^\d\p{L}]" };

        #endregion
    }
}
