/*
 * Four sphere extents in the right-up plane, ordered left, up, right, down.
 */
namespace RLD
{
    public enum SphereRightUpExtent
    {
        Left,
        Up,
        Right,
        Down
    }
}
