/*
 * Four universal gizmo settings types, pairing 2D and 3D with settings or look and feel.
 */
namespace RLD
{
    public enum UniversalGizmoSettingsType
    {
        Settings2D,
        Settings3D,
        LookAndFeel2D,
        LookAndFeel3D
    }
}
