/*
 * Sets whether a 2D shape border is thin or thick.
 */
namespace RLD
{
    public enum Shape2DBorderType
    {
        Thin,
        Thick
    }
}
