/*
 * Sets whether a 3D shape is raycast as solid or as wire.
 */
namespace RLD
{
    public enum Shape3DRaycastMode
    {
        Solid,
        Wire,
    }
}
