/*
 * List view specialised to show and sort FileItem rows.
 */
#region ==================== USING DIRECTIVES ================

using SharpF2.Components;

#endregion

namespace SharpF2.ModelView
{
    public class FileListView : ListViewExtended<FileItem>
    {
    }
}
