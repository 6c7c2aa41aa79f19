/*
 * Makes a camera part of the message system: each physics step it reports where it is looking, and
 * it can be moved by SET_CAM_POSE messages addressed to its ID. Its ID is 1000 plus CamID and is
 * set in Start, so the Inspector value of CamID is used. On small viewports it also draws a frame
 * around its on-screen rectangle with OnGUI.
 */
using System;
using UnityEngine;
//主相机
public class CLR_MainCam : CLR_Entity //1000
{

    public int CamID = 0;  //1000+CamID
    Camera myCam;
    public Texture2D Cam_Frame;

    protected void SetLookAt(Vector3 worldPos)
    {
        transform.LookAt(worldPos);
    }

    /// <summary>
    /// Uses the same 12-byte header as other entities: ID, command and payload length. The payload
    /// of SET_CAM_POSE is a position followed by a world point to look at. The camera is moved
    /// first, so LookAt aims from the new position.
    /// </summary>
    protected override int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        //解析消息
        if (msg == null || msg.Length < 12)
            return -1;

        //解析头信息
        int HeadID = BitConverter.ToInt32(msg, 0);  //实体对象的ID
        msgCmdID = BitConverter.ToInt32(msg, 4);    // 命令类型
        int DataSize = BitConverter.ToInt32(msg, 8);

        if (HeadID != mEntityID)
            return -1;
        if (DataSize != msg.Length - 12)
            return -1;

        //解析数据
        int offset = 12;
        if (msgCmdID == (int)CLR.MSG.MSG_ID.SET_CAM_POSE)
        {
            Vector3 pos = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);
            Vector3 lookAt = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);

            //设置自身的位置，以便机器人知道往哪看
            SetPose(pos);
            //标记自身的位置，以便地图知道画方框
            SetLookAt(lookAt);
            return 0;
        }

        return DataSize;
    }

    protected override void SendMSG()
    {
        // The base state is sent first, and this camera's CAM_INFO follows in the same step.
        base.SendMSG();

        //传感器：相机方向，指向10米远
        int index = 0;
        Vector3 pt;
        // The point reported is 10 units along the camera's forward axis, converted to RDS
        // coordinates.
        pt = To_RDS_Pos(transform.position + 10 * transform.forward);
        CLR.MSG.MSG_Manager.AddToBuffer(ref index, _SendBuf, pt);
        CLR.MSG.MSG_Manager.AddMSG(EntityID, (int)CLR.MSG.MSG_ID.CAM_INFO, _SendBuf, index, true);

        //按Ctrl+H键，发Reset消息
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKey(KeyCode.H))
            {
                index = 0;
                CLR.MSG.MSG_Manager.AddToBuffer(ref index, _SendBuf, (int)CLR.MSG.MSG_ID.RESET_SIM);
                CLR.MSG.MSG_Manager.AddMSG(EntityID, (int)CLR.MSG.MSG_ID.RESET_SIM, _SendBuf, index, true);
            }
        }
    }

    //消息服务: 这是消息分发的抽象，为每个实体提供一个默认的函数
    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    // Use this for initialization
    void Start()
    {
        //消息服务
        CLR.MSG.MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent);

        mEntityID = 1000 + CamID;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        //发送自身的状态
        SendMSG();
    }

    private void Awake()
    {
        myCam = transform.GetComponent<UnityEngine.Camera>();
    }

    /// <summary>
    /// The viewport rect is in 0..1 units with Y pointing up, while GUI rects use pixels with Y
    /// pointing down. For a viewport with Y from 0 to 0.25 on a 1000-pixel-high screen, up is 750
    /// and down is 1000. Four bars, each 5 pixels thick, are drawn just outside the viewport's
    /// edges.
    /// </summary>
    void DrawRect()
    {
        float left = myCam.rect.xMin * Screen.width;
        float right = myCam.rect.xMax * Screen.width;
        float up = Screen.height - myCam.rect.yMax * Screen.height;  //up, Y轴要反转
        float down = Screen.height - myCam.rect.yMin * Screen.height;
        float width = myCam.rect.width * Screen.width;
        float height = myCam.rect.height * Screen.height;

        int AxisWidth = 5;
        Rect TopBar = new Rect(left - AxisWidth, up - AxisWidth, width + 2 * AxisWidth, AxisWidth);
        Rect BottomBar = new Rect(left - AxisWidth, down, width + 2 * AxisWidth, AxisWidth);
        Rect LeftBar = new Rect(left - AxisWidth, up, AxisWidth, height);
        Rect RightBar = new Rect(right, up, AxisWidth, height);

        GUI.DrawTexture(TopBar, Cam_Frame);
        GUI.DrawTexture(BottomBar, Cam_Frame);
        GUI.DrawTexture(LeftBar, Cam_Frame);
        GUI.DrawTexture(RightBar, Cam_Frame);
    }

    void OnGUI()
    {
        if (Cam_Frame == null)
            return;
        if (!myCam.enabled)
            return;
        // Viewports wider than 80% of the screen get no frame.
        if (myCam.rect.width > 0.8)
            return;
        DrawRect();
    }


}
