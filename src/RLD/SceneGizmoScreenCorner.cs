/*
 * Lists the four screen corners, clockwise from top left, for a scene gizmo.
 */
namespace RLD
{
    public enum SceneGizmoScreenCorner
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft,
    }
}
