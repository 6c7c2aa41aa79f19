/*
 * Builds a block field from a SETUP_RSC_TERRAIN message. On Awake it locates the background object
 * and the template cube among its descendants. When the message arrives, it loads the named
 * material from an asset bundle onto the background. Then it destroys the blocks from the previous
 * setup and clones the template once per described block, giving each clone its own position,
 * scale and colour. The template is then hidden. Its message ID is 6020 plus FieldID_Off, set in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;

//攘擾場
internal class CLR_RSC_Field : CLR_Entity //6020+FieldID_Off
{

    Material Mat_Background = null; //一大片白背景
    GameObject GO_Background = null; //一大片白背景
    GameObject GO_Cube = null;
    List<GameObject> Blocks = new List<GameObject>(); // the copies of the last setup

    public int FieldID_Off = 0;

    //查找节点
    void FindAllGOs(Transform tr)
    {
        GameObject childGO = tr.gameObject;

        //地图背景第1级
        if (childGO.name.Equals("RSC_BG"))
        {
            GO_Background = childGO;
        }
        if (childGO.name.Equals("RSC_Cube"))
        {
            GO_Cube = childGO;
        }

        //遍历
        for (int i = 0; i < tr.transform.childCount; i++)
        {
            Transform childTr = tr.transform.GetChild(i);
            FindAllGOs(childTr);
        }
    }

    //=============================================================MonoBehaviour函数

    // Use this for initialization
    void Awake()
    {
        //搜索所有的GO
        FindAllGOs(transform);
    }

    /// <summary>
    /// The colour's w component becomes alpha. A new material is made from the shared one, so
    /// blocks cloned from the same template do not change each other's colour.
    /// </summary>
    void setGOColor(GameObject go, Vector4 c4)
    {
        Color color = new Color(c4.x, c4.y, c4.z, c4.w);

        Renderer rd = go.GetComponent<Renderer>();
        if (rd == null)
            return;

        Material mat = new Material(rd.sharedMaterial);
        mat.color = color;

        rd.sharedMaterial = mat;
    }

    protected override int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        //先用基类解析
        int rt = base.ReceiveMSG(msg, ref msgCmdID);
        if (msgCmdID != (int)CLR.MSG.MSG_ID.SETUP_RSC_TERRAIN)
            return rt;

        //解析数据段
        int offset = 12;

        bool bColorByPosition = CLR.MSG.MSG_Manager.ReadBool(msg, ref offset);
        Vector3 boxSize = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);

        Vector4 qrot = CLR.MSG.MSG_Manager.ReadVector4D(msg, ref offset);
        Quaternion quat = new Quaternion(qrot.x, qrot.y, qrot.z, qrot.w);

        string MatName = CLR.MSG.MSG_Manager.ReadString(msg, ref offset);
        string bundleName = CLR.MSG.MSG_Manager.ReadString(msg, ref offset);

        // Without a material name the call stops here, before the blocks are touched.
        if (MatName == null || MatName.Length == 0)
            return -1;

        CLR_AssetBundle.Load(bundleName);
        AssetBundle asset = CLR_AssetBundle.Get();
        if (asset == null)
            return -1;

        Mat_Background = (Material)asset.LoadAsset(MatName, typeof(Material));
        if (Mat_Background != null)
        {
            Renderer rd = GO_Background.GetComponent<Renderer>();
            rd.sharedMaterial = Mat_Background;
        }

        int objNum = CLR.MSG.MSG_Manager.ReadInt(msg, ref offset);
        // Every block uses several bytes, so a count larger than the remaining bytes cannot be
        // valid and is rejected.
        if (objNum < 0 || objNum > msg.Length - offset)
            return -1;
        int index = 0;
        // A new setup replaces the blocks of the last one.
        foreach (GameObject old in Blocks)
            GameObject.Destroy(old);
        Blocks.Clear();
        for (int i = 0; i < objNum; i++)
        {
            // Every block is a copy of the template cube, placed under the same parent. The copy is
            // shown even when the template is already hidden by an earlier setup.
            GameObject go = GameObject.Instantiate(GO_Cube);
            go.SetActive(true);
            Blocks.Add(go);

            go.transform.parent = GO_Cube.transform.parent; //放到Ground下
            go.transform.localPosition = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset);
            // Scales are multiplied by 10, so a size of 0.2 becomes a local scale of 2.
            go.transform.localScale = CLR.MSG.MSG_Manager.ReadVector3D(msg, ref offset) * 10f;
            // Clones are named after the template with a running number: the template's name plus
            // 0, plus 1, and so on.
            go.name = GO_Cube.name + (index++);

            Vector4 c4 = CLR.MSG.MSG_Manager.ReadVector4D(msg, ref offset);
            setGOColor(go, c4);
        }
        GO_Cube.SetActive(false);

        return rt;
    }


    void FixedUpdate()
    {

        //发送自己的状态
        SendMSG();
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
        mEntityID = 6020 + FieldID_Off;
        CLR.MSG.MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent); //消息服务
    }
}
