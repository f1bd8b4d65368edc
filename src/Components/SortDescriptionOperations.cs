/*
 * Operations on a SortDescription used when a column header is clicked again.
 */
#region USING DIRECTIVES

using System.ComponentModel;

#endregion

namespace SharpF2.Components
{
    public static class SortDescriptionOperations
    {
        /// <summary>
        /// The direction opposite to the one the description holds.
        /// </summary>
        public static ListSortDirection InvertDirection(SortDescription sortDescription)
        {
            return sortDescription.Direction == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
        }
    }
}
