/*
 * Two selection box border styles: a full wire outline, or wire corners.
 */
namespace RLD
{
    public enum SelectionBoxBorderStyle
    {
        FullWire,
        WireCorners,
    }
}
