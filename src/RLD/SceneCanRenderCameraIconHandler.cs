using UnityEngine;

namespace RLD
{
    // Event signature for querying whether a camera should be rendered as an icon in the scene
    public delegate void SceneCanRenderCameraIconHandler(Camera camera, YesNoAnswer answer);
}
