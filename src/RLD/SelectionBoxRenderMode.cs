/*
 * Three ways to render selection boxes: per object, from parent to bottom, or one selection
 * volume.
 */
namespace RLD
{
    public enum SelectionBoxRenderMode
    {
        PerObject,
        FromParentToBottom,
        SelectionVolume,
    } 
}
