using UnityEngine;

/// <summary>
/// The robot's colour-sensor camera. Its target texture is 8 x 1: pixel 0 the left colour sensor,
/// 1 the right, 2 to 7 the six line sensors.
/// </summary>
public class Cam_CS : MonoBehaviour
{
    Texture2D CS_Img;

    public Color[] Get_CS_Reading(int competition)
    {
        CS_Img = RenderToTexture(GetComponent<Camera>(), CS_Img);
        return CS_Img.GetPixels();
    }

    // Renders the camera and reads its target texture into img, made at the target's size when
    // null; the active render texture is restored.
    internal static Texture2D RenderToTexture(Camera cam, Texture2D img)
    {
        RenderTexture cache = RenderTexture.active;
        RenderTexture.active = cam.targetTexture;
        cam.Render();

        if (img == null)
            img = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
        img.ReadPixels(new Rect(0, 0, img.width, img.height), 0, 0);
        img.Apply();
        RenderTexture.active = cache;
        return img;
    }
}
