/*
 * Checks that SortableObservableCollection.Sort is stable in both directions, using
 * SortDescriptionOperations.InvertDirection to get the reverse direction.
 */
using System.ComponentModel;
using System.Linq;
using SharpF2.Components;
using Xunit;

namespace SharpF2.Tests
{
    public class SortingTests
    {
        [Fact]
        public void SortsBothWaysAndKeepsTheOrderOfEqualItems()
        {
            var items = new SortableObservableCollection<string> { "b2", "a1", "c1", "a2", "b1" };
            // Compares the letter only, so "a1" and "a2" are equal.
            System.Comparison<string> byLetter = (x, y) => x[0].CompareTo(y[0]);
            var sort = new SortDescription("Name", ListSortDirection.Ascending);

            items.Sort(byLetter, sort.Direction);
            // Equal letters keep their insertion order: b2 stays before b1, and a1 before a2.
            Assert.Equal(new[] { "a1", "a2", "b2", "b1", "c1" }, items.ToArray());

            items.Sort(byLetter, SortDescriptionOperations.InvertDirection(sort));
            // Descending reverses the letters but still keeps b2 before b1, so equal items are not
            // flipped along with the rest.
            Assert.Equal(new[] { "c1", "b2", "b1", "a1", "a2" }, items.ToArray());
        }
    }
}
