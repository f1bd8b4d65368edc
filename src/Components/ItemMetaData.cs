/*
 * Describes one list column: its header text or binding, the bound property, a comparison for
 * sorting and a conflict binding.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;

#endregion

namespace SharpF2.Components
{
    public class ItemMetaData<ItemType>
    {
        #region =================== CONSTRUCTORS ====================

        public ItemMetaData()
        {
            // Columns sort by default; a caller must set this false to stop a column from sorting.
            Sortable = true;
        }

        #endregion

        #region ======================= PROPERTIES =================

        public Comparison<ItemType> Comparer { get; set; }

        public String HeaderBindingName { get; set; }

        public string HeaderName { get; set; }

        public string InConflictBinding { get; set; }

        public String PropertyName { get; set; }

        public bool Sortable { get; set; }

        #endregion
    }
}
