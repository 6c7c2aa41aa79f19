/*
 * Names the four extent points of a 2D shape: left, top, right and bottom.
 */
namespace RLD
{
    public enum Shape2DExtentPoint
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
