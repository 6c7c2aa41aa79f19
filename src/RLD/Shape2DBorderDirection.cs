/*
 * Sets whether a 2D shape border extends inward or outward.
 */
namespace RLD
{
    public enum Shape2DBorderDirection
    {
        Inward,
        Outward
    }
}
