/*
 * An entity that shows one of six assigned materials on its Renderer. A command-110 message picks
 * the material with two 16-bit values read from byte 12: a language, then a picture. Start sets ID
 * 4010 and registers the handler, and SendMSG runs each physics step.
 */
using System;
using CLR.MSG;
using UnityEngine;

class CLR_AP_Pic : CLR_Entity
{
    public Material CN_F1P;
    public Material CN_F1S;
    public Material CN_FS;
    public Material EN_F1P;
    public Material EN_F1S;
    public Material EN_FS;

    protected override int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        int rst = base.ReceiveMSG(msg, ref msgCmdID);
        if (rst <= 0) return rst;

        // Only command 110 switches the picture; other commands return the base result.
        if (msgCmdID != 110) return rst;

        int msgIdx = 12;
        Int16 lang = MSG_Manager.ReadShort(msg, ref msgIdx);
        Int16 pic = MSG_Manager.ReadShort(msg, ref msgIdx);
        // Language 0 uses the EN set and language 1 the CN set. Within a set, picture 0 maps to
        // FS, 1 to F1P and 2 to F1S. For example, language 1 with picture 2 gives CN_F1S. Any
        // other language or picture value leaves the current material unchanged.
        if (lang == 0)
        {
            if (pic == 0)
            {
                GetComponent<Renderer>().material = EN_FS;
            }

            if (pic == 1)
            {
                GetComponent<Renderer>().material = EN_F1P;
            }

            if (pic == 2)
            {
                GetComponent<Renderer>().material = EN_F1S;
            }
        }
        else if (lang == 1)
        {
            if (pic == 0)
            {
                GetComponent<Renderer>().material = CN_FS;
            }

            if (pic == 1)
            {
                GetComponent<Renderer>().material = CN_F1P;
            }

            if (pic == 2)
            {
                GetComponent<Renderer>().material = CN_F1S;
            }
        }

        // Unlike the bot, a handled command still returns the base result.
        return rst;
    }

    private void FixedUpdate()
    {
        SendMSG();
    }

    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    // Use this for initialization
    void Start()
    {
        mEntityID = 4010;

        MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent);
    }
}
