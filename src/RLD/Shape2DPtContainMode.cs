/*
 * Sets whether a point counts as contained when inside the area or when on the border.
 */
namespace RLD
{
    public enum Shape2DPtContainMode
    {
        InsideArea,
        OnBorder
    }
}
