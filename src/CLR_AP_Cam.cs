/*
 * Each frame renders curCamera into its target texture, reads it back, encodes it as a JPEG at
 * quality 100 and queues it as command 120 for this entity. On a camera's GameObject, OnPreRender
 * and OnPostRender switch off the sun's shadows and the shadow distance while this camera renders,
 * then restore both.
 */
using CLR.MSG;
using UnityEngine;

public class CLR_AP_Cam : CLR_Entity
{
    private LightShadows MylightShadows;
    public Light gSun;
    private float storedShadowDistance;

    public Camera curCamera;

    private Texture2D CamImg;

    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    void Update()
    {
        GetPicture(curCamera);
    }

    private void FixedUpdate()
    {
        SendMSG();
    }

    void Start()
    {
        mEntityID = 4020;
        
        MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent);
    }

    void OnPreRender()
    {
        if (gSun != null)
        {
            MylightShadows = gSun.shadows;
            gSun.shadows = LightShadows.None;
        }

        storedShadowDistance = QualitySettings.shadowDistance;
        QualitySettings.shadowDistance = 0.0f;
    }

    void OnPostRender()
    {
        if (gSun != null)
        {
            gSun.shadows = MylightShadows;
        }

        QualitySettings.shadowDistance = storedShadowDistance;
    }

    private void GetPicture(Camera camera)
    {
        // ReadPixels copies from the active RenderTexture, so the target must be active. The
        // previous one is put back at the end.
        RenderTexture cache = RenderTexture.active;
        RenderTexture.active = camera.targetTexture;
        camera.Render();

        if (CamImg == null)
        {
            // Created once at the target's size on the first call. Later size changes are not
            // picked up.
            CamImg = new Texture2D(camera.targetTexture.width, camera.targetTexture.height);
        }

        CamImg.ReadPixels(new Rect(0, 0, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
        CamImg.Apply();

        byte[] tmpBytes = CamImg.EncodeToJPG(100);
        MSG_Manager.AddMSG(EntityID, 120, tmpBytes, tmpBytes.Length, true);
        RenderTexture.active = cache;
    }
}
