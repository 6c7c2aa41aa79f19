/*
 * Shows a waypoint marker over a robot for one second of real time, and plays a particle effect
 * for waypoint 20. PlayWP records the waypoint, robot and start time, and orients the effect
 * object toward the main camera. OnGUI then draws the waypoint's texture over the robot's top
 * camera in the main view and, if it is enabled, also in the global camera's view.
 */
using UnityEngine;

//路点特效播放
public class CLR_WayPointEffect : MonoBehaviour
{
    /// <summary>
    /// Indexed by the waypoint ID, so IDs must be from 0 to 20.
    /// </summary>
    public Texture2D[] txtWPs = new Texture2D[21];
    ParticleSystem PS_Final = null;

    GameObject GO_Final = null;  //特效控制

    GameObject GO_MainCamera = null;  //主相机
    Camera Cam_MainCamera = null;     //主相机

    Camera Cam_MainCamera_Win = null;     //主相机

    CLR_Bot curBot;                   //播放的机器人
    float RealTime;

    int WP_ID;

    bool bMC_BotTop;    //主摄像机，是不看机顶摄像机的

    //查找节点
    void FindAllGOs(Transform tr)
    {
        GameObject childGO = tr.gameObject;

        //地图背景第1级
        if (childGO.name.Equals("PS_Final"))
        {
            GO_Final = childGO;
            PS_Final = childGO.GetComponent<ParticleSystem>();
        }

        //遍历
        for (int i = 0; i < tr.transform.childCount; i++)
        {
            Transform childTr = tr.transform.GetChild(i);
            FindAllGOs(childTr);
        }
    }


    // Use this for initialization
    void Start()
    {
        //查找主相机
        GO_MainCamera = GameObject.Find("Global Camera");
        Cam_MainCamera_Win = (Camera)GO_MainCamera.GetComponent(typeof(Camera));

        // GO_MainCamera is reused: after this line it refers to "Main Camera", which PlayWP uses
        // for orientation.
        GO_MainCamera = GameObject.Find("Main Camera");
        Cam_MainCamera = (Camera)GO_MainCamera.GetComponent(typeof(Camera));
        //所有子控件
        FindAllGOs(transform);
    }

    //播放特效
    public void PlayWP(int wpID, CLR_Bot bot, bool bIsBotTop)
    {
        //放到主相机的面上
        Quaternion eff_qrot = Quaternion.Euler(new Vector3(-90, 0, 0));
        Quaternion cam_qrot = GO_MainCamera.transform.rotation;

        Quaternion qrot = cam_qrot * eff_qrot;

        GO_Final.transform.rotation = qrot;
        // cam_qrot * (0,1,0) is the main camera's up axis, so the effect is placed one unit along
        // it from this object's position.
        GO_Final.transform.position = transform.position + cam_qrot * new Vector3(0, 1, 0);  //移动到 摄像机中心前1米处


        WP_ID = wpID;
        //钢琴曲，要播特效
        if (WP_ID == 20)
        {
            PS_Final.Play();
        }

        curBot = bot;
        // Real time is used so the one-second display is not affected by Time.timeScale.
        RealTime = Time.realtimeSinceStartup;
        bMC_BotTop = bIsBotTop;
    }

    //手机是这样，在相机上
    void OnGUI()
    {
        float elapsed = Time.realtimeSinceStartup - RealTime;
        // Before any PlayWP call, RealTime is 0 and curBot is null, so nothing is drawn.
        if (elapsed < 1)
        {
            if (Cam_MainCamera != null && curBot != null)
            {
                Vector3 wp3 = Cam_MainCamera.WorldToScreenPoint(curBot.GetTopCamTr().position); //brick中心。世界坐标映射过来的歌点

                // The icon is one tenth of the screen width, for example 192 pixels on a 1920-wide
                // screen. It is centred horizontally on the point and drawn above it, and Y is
                // flipped because screen points count from the bottom while GUI rects count from
                // the top.
                int width = Screen.width / 10;
                Rect rect = new Rect(new Vector2(wp3.x - width / 2, Screen.height - wp3.y - width), new Vector2(width, width));
                if (bMC_BotTop)
                {
                    // In top-camera mode, the icon is placed at a fixed spot near the top, with
                    // its left edge at the screen's centre.
                    rect = new Rect(Screen.width / 2, 12, width, width);
                }
                GUI.DrawTexture(rect, txtWPs[WP_ID]);
            }

            if (Cam_MainCamera_Win != null && curBot != null && Cam_MainCamera_Win.enabled)
            {
                Vector3 wp3 = Cam_MainCamera_Win.WorldToScreenPoint(curBot.GetTopCamTr().position); //brick中心。世界坐标映射过来的歌点

                // The size is one tenth of the viewport's pixel width, with a minimum of 64. A
                // viewport 0.25 wide on a 1920-pixel screen gives 48, which is raised to 64.
                int width = (int)(Screen.width * Cam_MainCamera_Win.rect.width / 10);
                if (width < 64)
                {
                    width = 64;
                }
                Rect rect = new Rect(new Vector2(wp3.x - width / 2, Screen.height - wp3.y - width), new Vector2(width, width));
                GUI.DrawTexture(rect, txtWPs[WP_ID]);

            }
        }
    }
}
