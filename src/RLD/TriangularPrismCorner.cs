/*
 * Six triangular prism corners: the three base corners first, then the three top corners.
 */
namespace RLD
{
    public enum TriangularPrismCorner
    {
        BaseLeft,
        BaseRight,
        BaseForward,
        TopLeft,
        TopForward,
        TopRight
    }
}
