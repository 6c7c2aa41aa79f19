/*
 * Base for scene objects that exchange pose messages with a remote side. It checks incoming
 * headers against its entity ID, applies pose and scale commands, and sends its pose in the remote
 * convention on each physics tick. Derived classes call the base ReceiveMSG and SendMSG first.
 */
using UnityEngine;
using CLR.MSG;
using System;

public class CLR_Entity : MonoBehaviour
{
    string mMeshName;
    public string MeshName { get { return mMeshName; } }

    /// <summary>
    /// Incoming messages whose first four bytes differ from this ID are rejected.
    /// </summary>
    protected int mEntityID;
    public int EntityID { get { return mEntityID; } }


    protected byte[] _SendBuf = new byte[1024];

    /// <summary>
    /// The header is three 32-bit integers: entity ID, command and payload length. The length must
    /// equal the bytes after the header, so a 21-byte message needs 9. Returns -1 on rejection and
    /// 0 after SET_POSE; otherwise it returns the length, including after 0xcc, so derived classes
    /// go on to check their own commands.
    /// </summary>
    protected virtual int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        if (msg == null || msg.Length < 12)
        {
            return -1;
        }

        if (BitConverter.ToInt32(msg, 0) != mEntityID) return -1;

        msgCmdID = BitConverter.ToInt32(msg, 4);

        int msgLen = BitConverter.ToInt32(msg, 8);

        if (msgLen != msg.Length - 12) return -1;

        int offset = 12;

        // Values are applied as read, without the RDS conversion.
        if (msgCmdID == (int)MSG_ID.SET_POSE)
        {
            bool bActive = MSG_Manager.ReadBool(msg, ref offset);
            gameObject.SetActive(bActive);

            Vector3 pos = MSG_Manager.ReadVector3D(msg, ref offset);
            transform.position = pos;

            Vector4 dir = MSG_Manager.ReadVector4D(msg, ref offset);
            transform.rotation = new Quaternion(dir.x, dir.y, dir.z, dir.w);

            return 0;
        }
        if (msgCmdID == 0xcc)
        {

            Vector3 pos = MSG_Manager.ReadVector3D(msg, ref offset);
            transform.position = pos;

            Vector4 dir = MSG_Manager.ReadVector4D(msg, ref offset);
            transform.rotation = new Quaternion(dir.x, dir.y, dir.z, dir.w);

            Vector3 scale = MSG_Manager.ReadVector3D(msg, ref offset);
            transform.localScale = scale;

        }
        return msgLen;
    }


    /// <summary>
    /// Negates x and divides every axis by ten, so (5, 1, 20) becomes (-0.5, 0.1, 2).
    /// </summary>
    public Vector3 RDS_Pos
    {
        get
        {
            Vector3 v3 = transform.position;

            return new Vector3(-v3.x / 10.0f, v3.y / 10.0f, v3.z / 10.0f);
        }
    }

    /// <summary>
    /// Negating y and z matches the mirrored x axis of RDS_Pos.
    /// </summary>
    public Vector4 RDS_Quaternion
    {
        get
        {
            Quaternion qt = transform.rotation;

            return new Vector4(qt.x, -qt.y, -qt.z, qt.w);
        }
    }

    public static Vector3 To_RDS_Pos(Vector3 v3)
    {
        return new Vector3(-v3.x / 10.0f, v3.y / 10.0f, v3.z / 10.0f);
    }

    public static Vector4 To_RDS_Quaternion(Quaternion qt)
    {
        return new Vector4(qt.x, -qt.y, -qt.z, qt.w);
    }
    public static Vector3 To_RDS_Scale(Vector3 sc)
    {
        return sc * 10.0f;
    }

    /// <summary>
    /// When physics is stepped manually, a second message (0xcc) also carries pose and scale times
    /// ten.
    /// </summary>
    protected virtual void SendMSG()
    {

        int offset = 0;

        MSG_Manager.AddToBuffer(ref offset, _SendBuf, gameObject.activeSelf);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, RDS_Pos);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, RDS_Quaternion);

        MSG_Manager.AddMSG(mEntityID, (int)MSG_ID.CTRL_2_ENVOBJ, _SendBuf, offset, true);

        if (!Physics.autoSimulation)
        {
            offset = 0;
            MSG_Manager.AddToBuffer(ref offset, _SendBuf, RDS_Pos);
            MSG_Manager.AddToBuffer(ref offset, _SendBuf, RDS_Quaternion);
            MSG_Manager.AddToBuffer(ref offset, _SendBuf, To_RDS_Scale(transform.localScale));

            MSG_Manager.AddMSG(mEntityID, 0xcc, _SendBuf, offset, true);
        }
    }

    private void FixedUpdate()
    {
        SendMSG();
    }

    public void SetPose_Local(Vector3 pos,Quaternion qrot)
    {
        transform.localRotation = qrot;
        transform.localPosition = pos;
    }
    public void SetPose_Local(Vector3 pos, Vector3 rot)
    {
        transform.localRotation = Quaternion.Euler(rot);
        transform.localPosition = pos;
    }

    public void SetPose(Vector3 pos, Vector3 rot)
    {
        transform.rotation = Quaternion.Euler(rot);
        transform.position = pos;
    }

    public void SetPose(Vector3 pos)
    {
        transform.position = pos;
    }
    public void SetPose(Vector3 pos, Quaternion qrot)
    {
        transform.rotation = qrot;
        transform.position = pos;
    }
}
