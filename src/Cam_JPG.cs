using UnityEngine;

/// <summary>
/// The robot's front camera: renders into its target texture and keeps the newest frame as a JPEG
/// for CLR_Bot's 0x84 message; shows the picture on screen when asked.
/// </summary>
public class Cam_JPG : MonoBehaviour
{
    public object jpg_Lock = new object();
    public Texture2D Cam_Frame;
    public bool bHasShadow = true;

    Texture2D CamImg;
    byte[] JPG_Data;
    Rect ShowRect;
    bool bShowJPG = false;
    float storedShadowDistance;

    public void Cam_Render()
    {
        CamImg = Cam_CS.RenderToTexture(GetComponent<Camera>(), CamImg);

        lock (jpg_Lock)
        {
            JPG_Data = CamImg.EncodeToJPG(100);
        }
    }

    // The newest frame once, then null until the next render; the caller holds jpg_Lock.
    public byte[] Get_JPGData()
    {
        byte[] data = JPG_Data;
        JPG_Data = null;
        return data;
    }

    // Without shadows, they are off for this camera's render only.
    void OnPreRender()
    {
        if (bHasShadow) return;
        storedShadowDistance = QualitySettings.shadowDistance;
        QualitySettings.shadowDistance = 0.0f;
    }

    void OnPostRender()
    {
        if (bHasShadow) return;
        QualitySettings.shadowDistance = storedShadowDistance;
    }

    public void SetShowRect(Rect rect)
    {
        ShowRect = rect;
    }

    public void SetShowJPG(bool bShow)
    {
        bShowJPG = bShow;
    }

    void OnGUI()
    {
        if (!bShowJPG || CamImg == null)
            return;
        GUI.DrawTexture(ShowRect, CamImg);
        if (Cam_Frame != null)
            GUI.DrawTexture(ShowRect, Cam_Frame);
    }
}
