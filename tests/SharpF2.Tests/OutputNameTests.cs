/*
 * Checks how a FileItem builds its output name from regex identifiers, the identifiers of its
 * TextItem, its file index and literal pieces. It also checks that PatternGenerator patterns
 * rebuild every input name and that the generator keeps common parts literal. xUnit makes one
 * instance per test, so each test gets its own temporary folder, created in the constructor and
 * deleted with its files in Dispose.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SharpF2.Model;
using SharpF2.ModelView;
using Xunit;

namespace SharpF2.Tests
{
    public class OutputNameTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SharpF2.Tests." + Guid.NewGuid().ToString("N"));

        public OutputNameTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private FileItem NewFile(string name)
        {
            var path = Path.Combine(folder, name);
            // An empty file is written first so the FileItem points at a file that exists.
            File.WriteAllText(path, string.Empty);
            return new FileItem(path);
        }

        [Fact]
        public void BuildsTheOutputNameFromIdentifiersIndexTextAndLiterals()
        {
            var file = NewFile("holiday 7 beach.jpg");
            var number = new IdentifierItem("number") { IsAnInteger = true, IntegerLength = 3 };
            var place = new IdentifierItem("place") { CaseFilter = CaseFilterEnums.UpperCase };
            var regex = new Regex(@"^(?<event>\w+) (?<number>\d+) (?<place>\w+)\.jpg$");

            // False means the regex matched; "event" is captured too, but only number and place
            // are passed as identifiers.
            Assert.False(file.UpdateIdentifiers(regex, new[] { number, place }));

            var text = new TextItem("Nice, 2024");
            Assert.False(text.UpdateIdentifiers(new Regex(@"^(?<city>\w+), (?<year>\d+)$"), new[] { new IdentifierItem("city"), new IdentifierItem("year") }));
            file.InputTextItem = text;
            file.FileIndex = 7;

            // The pieces as the program cuts "${year}_${number}_${place}-${city}?:#### ${event}.jpg";
            // "event" is not among the identifiers and adds nothing.
            file.UpdateOutputFileName(new[] { "", "${year}", "_", "${number}", "_", "${place}", "-", "${city}", "?:", "####", " ", "${event}", ".jpg" });

            // Traced: year from the text, "_", number 7 padded to "007", "_", place upper-cased to
            // "BEACH", "-", city, then "?:" is dropped, "####" writes index 7 as "0007", the space
            // stays, event adds nothing, and ".jpg" ends it.
            Assert.Equal("2024_007_BEACH-Nice0007 .jpg", file.OutputFileName);
            // Slashes are made uniform so the path check holds whatever separator the platform
            // uses.
            Assert.Equal(Path.Combine(folder, "2024_007_BEACH-Nice0007 .jpg").Replace('/', '\\'), file.OutputFilePath.Replace('/', '\\'));
        }

        [Fact]
        public void AnIndexLongerThanItsRunIsWrittenInFullAndANameTheRegexMissesFails()
        {
            var file = NewFile("notes.txt");
            file.FileIndex = 1234;
            file.UpdateOutputFileName(new[] { "##", "<a|b>*", "\"x\"" });
            // Index 1234 has four digits, more than the two '#', and is written in full. The
            // characters <, |, >, * and the quotes are dropped from the literals, leaving "abx".
            Assert.Equal("1234abx", file.OutputFileName);

            // A cleared name is built again from the pieces.
            file.OutputFileName = null;
            file.UpdateOutputFileName(new[] { "##" });
            Assert.Equal("1234", file.OutputFileName);

            // "notes.txt" has no digits before ".txt", so the regex misses, UpdateIdentifiers
            // returns true and no identifier value is kept.
            Assert.True(file.UpdateIdentifiers(new Regex(@"^(?<n>\d+)\.txt$"), new[] { new IdentifierItem("n") }));
            Assert.Empty(file.IdentifiersValue);
        }

        [Fact]
        public void GeneratedPatternsGiveBackEveryName()
        {
            foreach (var names in new[]
            {
                new[] { "IMG_0001.jpg", "IMG_0002.jpg", "IMG_0103.jpg" },
                new[] { "Track #01.mp3", "Track #02.mp3" },
                new[] { "a1", "b_c", "$x{y}" },
            })
            {
                var pattern = PatternGenerator.GetPattern(names, new string[0]);
                var regex = new Regex(pattern.Key);
                // Names starting with a digit are the numbered groups, such as "0" for the whole
                // match, so only the named groups become identifiers.
                var identifiers = Array.ConvertAll(Array.FindAll(regex.GetGroupNames(), n => !char.IsDigit(n[0])), n => new IdentifierItem(n));
                // Split keeps the captured separators, so the pieces alternate literals with
                // "${name}" and '#' runs. An empty first piece appears when the pattern starts
                // with a group.
                var pieces = Regex.Split(pattern.Value, @"(\${[a-zA-Z0-9]+})|(#+)");

                foreach (var name in names)
                {
                    var file = NewFile(name);
                    Assert.False(file.UpdateIdentifiers(regex, identifiers));
                    file.UpdateOutputFileName(pieces);
                    Assert.Equal(name, file.OutputFileName);
                }
            }
        }

        [Fact]
        public void GeneratorKeepsTheCommonPartsLiteralAndAvoidsReservedNames()
        {
            var pattern = PatternGenerator.GetPattern(new[] { "IMG_0001.jpg", "IMG_0002.jpg", "IMG_0103.jpg" }, new[] { "Digits1" });
            // "Digits1" is reserved, so the digit run gets Digits2. "IMG", "_", "." and "jpg" are
            // equal in all three names and stay literal, with the dot escaped only in the regex.
            Assert.Equal(@"^IMG_(?<Digits2>\d+)\.jpg$", pattern.Key);
            Assert.Equal("IMG_${Digits2}.jpg", pattern.Value);

            // "IMG_0001.jpg" cuts into five runs and "notes.txt" into three, so the shapes differ
            // and the whole name becomes Name1.
            var differentShapes = PatternGenerator.GetPattern(new[] { "IMG_0001.jpg", "notes.txt" }, new string[0]);
            Assert.Equal("^(?<Name1>.*)$", differentShapes.Key);
            Assert.Equal("${Name1}", differentShapes.Value);

            Assert.Equal(new System.Collections.Generic.KeyValuePair<string, string>("", ""), PatternGenerator.GetPattern(new string[0], new string[0]));
        }
    }
}
