/*
 * Three universal gizmo settings categories: move, rotate and scale.
 */
namespace RLD
{
    public enum UniversalGizmoSettingsCategory
    {
        Move,
        Rotate,
        Scale
    }
}
