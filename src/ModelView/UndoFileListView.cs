/*
 * List view specialised to show and sort UndoFileItem rows.
 */
#region USING DIRECTIVES

using SharpF2.Components;

#endregion

namespace SharpF2.ModelView
{
    public class UndoFileListView : ListViewExtended<UndoFileItem>
    {
    }
}
