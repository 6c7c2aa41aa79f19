/*
 * Picks Unity colliders or RLD for scene physics; numbering starts at 1, so a default of 0 matches
 * neither.
 */
namespace RLD
{
    public enum ScenePhysicsMode
    {
        UnityColliders = 1,
        RLD = 2,
    }
}
