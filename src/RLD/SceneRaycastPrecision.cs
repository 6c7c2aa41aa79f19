/*
 * Two scene raycast precision levels: best fit, or a box.
 */
namespace RLD
{
    public enum SceneRaycastPrecision
    {
        BestFit,
        Box,
    }
}
