/*
 * Drives one plain scene object, such as a door or signal, from network messages and reports its
 * pose back. The constructor subscribes to the shared message manager, so every incoming message
 * reaches ReceiveMSG, which keeps only those whose header carries this entity's ID. A SET_POSE
 * message shows or hides the object and places it. A BOARD_COLOR message can change the on and off
 * colours, then picks one by state and paints the object's renderer, or its direct children's
 * renderers. SendMSG packs visibility and the pose converted to RDS axes and scale.
 */
using UnityEngine;
using System;
internal class CLR_EnvEntity //环境类物体，如：门，信号
{
    GameObject mMyGO = null;
    string mMeshName = null;
    protected int mEntityID = 0;

    /// <summary>
    /// One reused buffer for SendMSG, so the data is rebuilt from offset 0 on each send.
    /// </summary>
    protected byte[] _SendBuf = new byte[1024]; //发送数据区

    Color OffColor = Color.white;  //灭的颜色, 如：指示灯，
    Color OnColor = Color.red;     //亮的颜色,
    Color CurColor;                //当前的颜色,

    public GameObject MyGO
    {
        get { return mMyGO; }
    }

    public CLR_EnvEntity(string Mesh, int ID, GameObject go)
    {
        mMeshName = Mesh;
        mEntityID = ID;
        mMyGO = go;
        CLR.MSG.MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent);
    }

    public string MeshName
    {
        get { return mMeshName; }
    }

    public int EntityID
    {
        get { return mEntityID; }
    }

    //消息服务: 这是消息分发的抽象，为每个实体提供一个默认的函数
    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    /// <summary>
    /// A message has a 12-byte header: entity ID, command ID and payload length, each a 4-byte int,
    /// followed by the payload. The call is rejected with -1 if there is no object, the message is
    /// too short, the ID differs or the length field disagrees with the real size. SET_POSE returns
    /// 0; every other command returns the payload size.
    /// </summary>
    public int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        if (mMyGO == null)
            return -1;
        if (msg == null || msg.Length < 12)
            return -1;

        //解析头信息

        int HeadID = BitConverter.ToInt32(msg, 0);              //实体对象的ID
        if (HeadID != mEntityID)
            return -1;
        msgCmdID = BitConverter.ToInt32(msg, 4);                // 命令类型

        int DataSize = BitConverter.ToInt32(msg, 8);
        if (DataSize != msg.Length - 12)
            return -1;

        //解析数据段
        int offset = 12;
        if (msgCmdID == (int)CLR.MSG.MSG_ID.SET_POSE)
        {
            bool showObj = CLR.MSG.MSG_Manager.ReadBool(msg, ref offset);
            mMyGO.SetActive(showObj);
            // The position and rotation are written to the transform as they are read, without the
            // RDS conversion that SendMSG applies.
            Vector3 pos = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);
            mMyGO.transform.position = pos;

            Vector4 dir = CLR.MSG.MSG_Manager.ReadVector4D(msg, ref offset);
            mMyGO.transform.rotation = new Quaternion(dir.x, dir.y, dir.z, dir.w);

            return 0;
        }
        else if (msgCmdID == (int)CLR.MSG.MSG_ID.BOARD_COLOR)
        {
            int onOff = CLR.MSG.MSG_Manager.ReadInt(msg, ref offset);

            // Colours are sent as three floats for red, green and blue, with on before off.
            // SetState runs last, so the colour that matches onOff is the one left on screen.
            bool bNeedSetOnOff = CLR.MSG.MSG_Manager.ReadBool(msg, ref offset);
            if (bNeedSetOnOff)
            {
                Vector3 onColor = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);
                SetOnColor(new Color(onColor.x, onColor.y, onColor.z));

                Vector3 offColor = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);
                SetOffColor(new Color(offColor.x, offColor.y, offColor.z));
            }
            SetState(onOff);
        }

        return DataSize;
    }

    //设置停用的颜色
    void SetColor(Color color)
    {
        OffColor = color;
        CurColor = color;
    }

    //设置激活的颜色
    public void SetOnColor(Color color)
    {
        OnColor = color;
        CurColor = color;
    }

    //设置停用的颜色
    public void SetOffColor(Color color)
    {
        OffColor = color;
        CurColor = color;
        SetColor_inner();
    }

    //设置状态: 0，停用
    //          1, 激活
    public void SetState(int state)
    {
        if (state == 0)
            CurColor = OffColor;
        else
            CurColor = OnColor;
        SetColor_inner();
    }

    //设置内部颜色
    //如果有子对象，就膝盖所有子对象
    void SetColor_inner()
    {
        // Writing material gives this renderer its own copy, so objects sharing the material keep
        // their colour.
        Renderer rd = mMyGO.GetComponent<Renderer>();
        if (rd != null)
            rd.material.color = CurColor;
        else //如果自己没有Renderer, 就试试孩子的
        {
            for (int i = 0; i < mMyGO.transform.childCount; i++)
            {
                Transform childTr = mMyGO.transform.GetChild(i);
                if (childTr != null)
                {
                    rd = childTr.gameObject.GetComponent<Renderer>();
                    if (rd != null)
                        rd.material.color = CurColor;
                }
            }
        }
    }

    //按照RDS的坐标
    public Vector3 RDS_Pos
    {
        get
        {
            Vector3 Pos = mMyGO.transform.position;
            return new Vector3(-Pos.x / 10.0f, Pos.y / 10.0f, Pos.z / 10.0f);
        }
    }
    /// <summary>
    /// Y and Z are negated to match the mirrored X axis used by RDS_Pos.
    /// </summary>
    public Vector4 RDS_Quaternion
    {
        get
        {
            Quaternion Quat = mMyGO.transform.rotation;
            return new Vector4(Quat.x, -Quat.y, -Quat.z, Quat.w);
        }
    }

    //label, 发送场景物体的状态
    public void SendMSG()
    {
        int index = 0;
        CLR.MSG.MSG_Manager.AddToBuffer(ref index, _SendBuf, mMyGO.activeSelf);
        CLR.MSG.MSG_Manager.AddToBuffer(ref index, _SendBuf, RDS_Pos);
        CLR.MSG.MSG_Manager.AddToBuffer(ref index, _SendBuf, RDS_Quaternion);

        CLR.MSG.MSG_Manager.AddMSG(mEntityID, (int)CLR.MSG.MSG_ID.CTRL_2_ENVOBJ, _SendBuf, index, true);
    }

    public void SetPose_Local(Vector3 pos, Quaternion qrot)
    {
        mMyGO.transform.localRotation = qrot;
        mMyGO.transform.localPosition = pos;
    }

    public void SetPose_Local(Vector3 pos, Vector3 rot)
    {
        mMyGO.transform.localRotation = Quaternion.Euler(rot);
        mMyGO.transform.localPosition = pos;
    }

    //设置姿态位置
    //posRDS, 是RDS系统的
    public void SetPose(Vector3 pos, Vector3 rot)
    {
        mMyGO.transform.rotation = Quaternion.Euler(rot);
        mMyGO.transform.position = pos;
    }

    //设置姿态位置
    public void SetPose(Vector3 pos)
    {
        mMyGO.transform.position = pos;
    }


    //设置姿态位置
    //posRDS, 是RDS系统的
    public void SetPose(Vector3 pos, Quaternion qrot)
    {
        mMyGO.transform.rotation = qrot;
        mMyGO.transform.position = pos;
    }





}
