/*
 * Four torus extents, ordered left, forward, right, back.
 */
namespace RLD
{
    public enum TorusExtent
    {
        Left,
        Forward,
        Right,
        Back
    }
}
