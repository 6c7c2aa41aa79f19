/*
 * A Unity car entity that turns command-130 messages into wheel speeds, braking, back-LED state or
 * a pose reset. Awake searches the child hierarchy for the wheels and LED, then hands them and the
 * Rigidbody to CarController, so speed and LED calls need Awake to have run. Start registers the
 * message handler, which sends every message through ReceiveMSG. The payload is decoded only when
 * the base ReceiveMSG returns a positive result. SendMSG runs on every physics step.
 */
using CLR.MSG;
using UnityEngine;

/// <summary>
/// AutoPilot system.
/// This script is very crucial for Autopilot module.
/// </summary>
public class CLR_AP_Bot : CLR_Entity
{
    protected LEDColor LED;
    private int Disp_LED;
    protected override int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        int rst = base.ReceiveMSG(msg, ref msgCmdID);
        if (rst <= 0) return rst;

        // Only command 130 drives the car; other commands return the base result untouched.
        if (msgCmdID != 130) return rst;

        // The payload starts at byte 12. Each Read advances msgIdx, so the field order is fixed:
        // reset, left speed, right speed, LED state, brake. Speeds are read as ints and then held
        // as floats.
        int msgIdx = 12;
        bool bReset = MSG_Manager.ReadBool(msg, ref msgIdx);
        float lSpeed = MSG_Manager.ReadInt(msg, ref msgIdx);
        float rSpeed = MSG_Manager.ReadInt(msg, ref msgIdx);
        int iLED = MSG_Manager.ReadInt(msg, ref msgIdx);
        bool brake = MSG_Manager.ReadBool(msg, ref msgIdx);

        if (bReset)
        {
            // The reset pose is local z 1.44, turned 180 degrees about y.
            Reset(new Vector3(0, 0, 1.44f), new Vector3(0, 180, 0));
        }
        else
        {
            SetSpeed(lSpeed, rSpeed, brake);
            SetLED(1, iLED);
        }

        // A handled command returns 0, unlike the unhandled paths, which return the base result.
        return 0;
    }

    public void Reset(Vector3 pos, Vector3 rot)
    {
        // Both speeds are zero and the brake is set, so CarControl also zeroes the body's velocity
        // before the pose is moved.
        SetSpeed(0.0f, 0.0f, true);
        SetPose_Local(pos, rot);
        SetLED(1, 0);
    }

    protected CarControl CarController = new CarControl();

    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    void FixedUpdate()
    {
        SendMSG();
    }

    public void SetSpeed(float leftSpeed, float RightSpeed, bool bBrake = false)
    {
        CarController.SetSpeed(leftSpeed, RightSpeed, bBrake);
    }

    public void SetLED(int id, int state)
    {
        Disp_LED = state;
        LED.SetState(state);
    }

    public void LED_SetState(int state)
    {
        Disp_LED = state;
        LED.SetState(state);
    }

    public void LED_SetOnColor(Color color)
    {
        LED.SetOnColor(color);
    }

    public void LED_SetOffColor(Color color)
    {
        LED.SetOffColor(color);
    }



    /// <summary>
    /// Depth-first walk over every descendant, matching exact names. If several objects share a
    /// name, the last one visited wins.
    /// </summary>
    void FindAllGOs(Transform tr)
    {
        GameObject go = tr.gameObject;

        if (go.name.Equals("LeftWheel"))
        {
            CarController.SetLeftWheel(go);
        }
        if (go.name.Equals("RightWheel"))
        {
            CarController.SetRightWheel(go);
        }
        if (go.name.Equals("BackLED"))
        {
            LED = go.GetComponent<LEDColor>();
        }
        for (int i = 0; i < tr.transform.childCount; i++)
        {
            Transform childTr = tr.transform.GetChild(i);
            FindAllGOs(childTr);
        }
    }
    // Use this for initialization
    void Awake()
    {
        FindAllGOs(transform);
        Rigidbody rgBody = transform.GetComponent<Rigidbody>();
        // Sets the centre of mass 0.1 up on y, in the body's local space.
        rgBody.centerOfMass = new Vector3(0.0f, 0.1f, 0.0f);
        CarController.SetRigidBody(rgBody);
    }

    void Start()
    {
        SetLED(1, 1);
        // Runs in Start, after Awake has wired the parts.
        mEntityID = 4000;

        MSG_Manager.AddMsgHandler(MSG_Manager_ReceiveMsgEvent);
    }
}
