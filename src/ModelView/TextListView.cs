/*
 * List view specialised to show and sort TextItem rows.
 */
#region USING DIRECTIVES

using SharpF2.Components;

#endregion

namespace SharpF2.ModelView
{
    public class TextListView : ListViewExtended<TextItem>
    {
    }
}
