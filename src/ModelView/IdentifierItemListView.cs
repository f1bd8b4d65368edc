/*
 * List view specialised to show and sort IdentifierItem rows.
 */
#region USING DIRECTIVES

using SharpF2.Components;

#endregion

namespace SharpF2.ModelView
{
    public class IdentifierItemListView : ListViewExtended<IdentifierItem>
    {
    }
}
