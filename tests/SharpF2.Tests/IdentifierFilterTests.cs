/*
 * Checks IdentifierItem.Filter on single values. Integer padding comes first, then replace filters
 * in the order they were added, then the case filter. A second test runs each case mode alone on
 * one input.
 */
using SharpF2.Model;
using SharpF2.ModelView;
using Xunit;

namespace SharpF2.Tests
{
    public class IdentifierFilterTests
    {
        [Fact]
        public void PadsIntegersThenReplacesInOrderThenChangesCase()
        {
            var item = new IdentifierItem("id") { IsAnInteger = true, IntegerLength = 3 };
            Assert.Equal("007", item.Filter("7"));
            // Leading zeros are dropped before padding; text that is not a number is left alone.
            item.IntegerLength = 2;
            Assert.Equal("42", item.Filter("0042"));
            Assert.Equal("7a", item.Filter("7a"));

            item.IsAnInteger = false;
            item.AddReplaceFilter(new ReplaceFilter("a", "b"));
            item.AddReplaceFilter(new ReplaceFilter("b+", "c"));
            item.CaseFilter = CaseFilterEnums.UpperCase;
            // "abx" becomes "bbx" by the first filter, then "b+" matches "bb" and gives "cx", and
            // upper case gives "CX". In the reverse order "b+" would give "acx", then "bcx" and
            // "BCX", so this result shows the order.
            Assert.Equal("CX", item.Filter("abx"));
        }

        [Fact]
        public void AppliesEachCaseFilter()
        {
            var item = new IdentifierItem("id");
            const string input = "hello wORLD-x";
            Assert.Equal(input, item.Filter(input));

            item.CaseFilter = CaseFilterEnums.LowerCase;
            Assert.Equal("hello world-x", item.Filter(input));
            item.CaseFilter = CaseFilterEnums.UpperCase;
            Assert.Equal("HELLO WORLD-X", item.Filter(input));
            // FirstLetterUpperCase raises only the first character and lowers the rest ("wORLD"
            // becomes "world"). CapitalizeWords below also lowers inside words but starts a new
            // word after the hyphen, as "X" shows.
            item.CaseFilter = CaseFilterEnums.FirstLetterUpperCase;
            Assert.Equal("Hello world-x", item.Filter(input));
            item.CaseFilter = CaseFilterEnums.CapitalizeWords;
            Assert.Equal("Hello World-X", item.Filter(input));
            // Empty input comes back empty even under CapitalizeWords.
            Assert.Equal(string.Empty, item.Filter(string.Empty));
        }
    }
}
