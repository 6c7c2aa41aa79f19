/*
 * Simulates a two-wheeled robot in a Unity scene. It finds its parts by name, drives the wheels
 * through a CarControl, and on each physics tick raycasts ultrasonic and laser ranges, samples a
 * color-sensor camera and packs the readings into outgoing messages. Incoming messages reach
 * ReceiveMSG through the handler registered in Start; they set wheel speeds, the LED, the
 * competition mode and the on-screen layout of the laser strip and camera view. The competition
 * mode in mCompetition decides whether camera images are sent and rendered, and it is passed to
 * the color sensor. Awake must wire the parts before Start sets the LED and before any sensor
 * update uses Body, CS_Cam or the position markers.
 */
using System;
using UnityEngine;
using CLR.MSG;

/// <summary>
/// Extends CLR_Entity, so its SendMSG first sends the base pose messages, and every incoming
/// message must pass the base header check before the robot commands are read.
/// </summary>
public class CLR_Bot : CLR_Entity
{
    /// <summary>
    /// Added to 6000 in Start to form the entity ID that incoming messages must carry. For example,
    /// 3 gives 6003.
    /// </summary>
    public int RobID_Off = 0;
    public Texture2D laserTex;
    public Texture2D Cam_Frame;

    Cam_JPG JPG_Cam;
    Cam_CS CS_Cam;

    GameObject Body;
    LEDColor Top_LED;

    GameObject leftCS_Pos;
    GameObject RightCS_Pos;

    GameObject MainCamFwP;

    CLR_WayPointEffect wayPointEffect;

    /// <summary>
    /// Holds the latest sensor and actuator values. FixedUpdate refreshes the sensor fields, and
    /// SendMSG, OnGUI and Get_GP_SensorData read them.
    /// </summary>
    public class MyData
    {
        public int MyID = 0;

        /// <summary>
        /// Six array-sensor brightness values in the range 0..255, derived in UpdateColorSensor.
        /// </summary>
        public int[] IR = new int[6];
        public int SpeedL = 0;
        public int SpeedR = 0;

        public int LED = 0;
        public Vector3 LEDColor;
        public int State = 0;

        public Vector3Int CSL;
        public Vector3Int CSR;
        public Vector3Int[] CSA = new Vector3Int[6];

        /// <summary>
        /// Ultrasonic ranges in tenths of a unit, computed as Get_US times ten.
        /// </summary>
        public int USL, USF, USR;

        public float SimuTime, RealTime;

        public Vector3 Rot;
        public Vector3 Pos;

        /// <summary>
        /// One range per degree of a 181-ray sweep, in tenths of a unit; 255 means the ray hit
        /// nothing.
        /// </summary>
        public int[] LaserData = new int[181];
    }


    MyData myData = new MyData();

    /// <summary>
    /// Static, so it is shared by all robots; SendMSG reports it as the simulation time.
    /// </summary>
    public static float RealPhysicsTime;

    /// <summary>
    /// Sensor origins in the robot's local space; TransformPoint turns them and their end points
    /// into world positions on every tick.
    /// </summary>
    Vector3 USL_Pos = new Vector3(-0.045f, 0.33f, 0.64f);
    Vector3 USF_Pos = new Vector3(0f, 0.33f, 0.8f);
    Vector3 USR_Pos = new Vector3(0.045f, 0.33f, 0.64f);

    Vector3 Laser_Pos = new Vector3(0f, 0.33f, 0.8f);

    /// <summary>
    /// Local end points of the five rays each ultrasonic sensor casts, filled once by InitUSOffset.
    /// </summary>
    Vector3[] USL_EndPts = new Vector3[5];
    Vector3[] USF_EndPts = new Vector3[5];
    Vector3[] USR_EndPts = new Vector3[5];

    Vector3[] Laser_EndPts = new Vector3[181];


    /// <summary>
    /// Counts FixedUpdate calls. It heads each sensor packet, and its parity decides which ticks
    /// are skipped when sensing runs every other tick.
    /// </summary>
    int UpdateTick = 0;
 
    protected  CarControl CarController = new CarControl();




    /// <summary>
    /// Guards InitUSOffset so the ray tables are built only once.
    /// </summary>
    bool bUS_Offset_Initialed;
    void InitUSOffset()
    {
        if (bUS_Offset_Initialed) return;

        bUS_Offset_Initialed = true;

        // Ray length in local units; every end point lies on a circle of this radius around its
        // sensor's origin.
        float radius = 25.54f;

        float delta = 0.05235988f;
        // Each sensor's five rays fan symmetrically about a base angle. Starting at base + 2·delta
        // and stepping down by delta gives base+2δ, base+δ, base, base−δ and base−2δ. The angle is
        // measured in the local x-z plane with x = cos and z = sin.
        float RAD = 2 * delta + 2.3561945f;

        int i = 0;
        for (i = 0; i < 5; i++)
        {
            USL_EndPts[i] = new Vector3(radius * Mathf.Cos(RAD - i * delta) + USL_Pos.x, USL_Pos.y, radius * Mathf.Sin(RAD - i * delta) + USL_Pos.z);
        }
        // The front fan centres on π/2, which points along +z. The left fan above uses 3π/4, which
        // has negative x, and the right fan below uses π/4, which has positive x.
        RAD = 2 * delta + Mathf.PI / 2.0f;
        for (i = 0; i < 5; i++)
        {
            USF_EndPts[i] = new Vector3(radius * Mathf.Cos(RAD - i * delta) + USF_Pos.x, USF_Pos.y, radius * Mathf.Sin(RAD - i * delta) + USF_Pos.z);
        }
        RAD = 2 * delta + Mathf.PI / 4.0f;
        for (i = 0; i < 5; i++)
        {
            USR_EndPts[i] = new Vector3(radius * Mathf.Cos(RAD - i * delta) + USR_Pos.x, USR_Pos.y, radius * Mathf.Sin(RAD - i * delta) + USR_Pos.z);
        }

        // The laser steps by one degree from π down to 0. Index 0 points along −x, index 90 along
        // +z and index 180 along +x.
        RAD =  Mathf.PI ;
        delta = Mathf.Deg2Rad;
        for (i = 0; i < Laser_EndPts.Length; i++)
        {
            Laser_EndPts[i] = new Vector3(radius * Mathf.Cos(RAD - i * delta) + Laser_Pos.x, Laser_Pos.y, radius * Mathf.Sin(RAD - i * delta) + Laser_Pos.z);
        }
     }
     /// <summary>
     /// Returns the nearest hit distance in world units over all rays of one sensor. When no ray
     /// hits, the starting value 25.51 is returned; UpdateDistance turns that into 255 (25.51 × 10
     /// = 255.1, truncated).
     /// </summary>
     float Get_US(Vector3 st, Vector3[] endPts)
    {
        float rst = 25.51f;
        RaycastHit hitInfo;

        Vector3 v3_st;
        Vector3 v3_end;

        v3_st = transform.TransformPoint(st);
       
        for (int i = 0; i < endPts.Length; i++)
        {
            v3_end = transform.TransformPoint(endPts[i]);
            if (Physics.Linecast(v3_st, v3_end, out hitInfo))
            {
                if (hitInfo.distance < rst) rst = hitInfo.distance;
            }
        }

        return rst;
    }

    /// <summary>
    /// Stores each ray's hit distance times ten, truncated, so a hit at 4.37 gives 43. A miss
    /// stores 255 and draws a brief red debug line in the Scene view.
    /// </summary>
    void Get_Laser()
    {
        RaycastHit hitInfo;

        Vector3 v3_st;
        Vector3 v3_end;

        v3_st = transform.TransformPoint(Laser_Pos);

        for (int i = 0; i < Laser_EndPts.Length; i++)
        {
            v3_end = transform.TransformPoint(Laser_EndPts[i]);
            if (Physics.Linecast(v3_st, v3_end, out hitInfo))
            {
                myData.LaserData[i] = (int)(hitInfo.distance * 10);
            }
            else
            {
                myData.LaserData[i] = 255;
                Debug.DrawLine(v3_st, v3_end, Color.red, 0.01f);
            }
        }
    }





    /// <summary>
    /// Recursively puts the object and its entire subtree on one layer.
    /// </summary>
    void SetBodyLayer(GameObject GO, int layer)
    {
        GO.layer = layer;

        for (int i = 0; i < GO.transform.childCount; i++)
        {
            Transform t = GO.transform.GetChild(i);
            if (t != null)
            {
                t.gameObject.layer = layer;
                if (t.childCount > 0)
                {
                    SetBodyLayer(t.gameObject, layer);
                }
            }
        }
    }

    void UpdateDistance()
    {
        // Layer 2 is Unity's Ignore Raycast layer, which Linecast's default mask skips, so the
        // chassis does not block the robot's own rays. The subtree is put on layer 0 afterwards.
        SetBodyLayer(Body, 2);

        myData.USL = (int)(Get_US(USL_Pos, USL_EndPts) * 10);
        myData.USF = (int)(Get_US(USF_Pos, USF_EndPts) * 10);
        myData.USR = (int)(Get_US(USR_Pos, USR_EndPts) * 10);

        Get_Laser();

        SetBodyLayer(Body, 0);
    }




    /// <summary>
    /// Depth-first pass that turns every MeshRenderer in the subtree on or off.
    /// </summary>
    void SetRenderer(Transform tr, bool bVal)
    {
        if (tr == null || tr.gameObject == null)
            return;

        MeshRenderer meshRenderer = tr.gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null) meshRenderer.enabled = bVal;

        if (tr.childCount == 0) return;

        for (int i = 0; i < tr.transform.childCount; i++)
        {
            SetRenderer(tr.transform.GetChild(i), bVal);
        }
    }






   void UpdateColorSensor()
    {

        // Hides the robot's meshes while the sensor camera renders, so the readings are taken with
        // the robot's own meshes hidden. Every MeshRenderer under the robot is then re-enabled.
        SetRenderer(transform, false);

        Color[] rst = CS_Cam.Get_CS_Reading((int)mCompetition);

        SetRenderer(transform, true);

        // Expects exactly eight colors: left, right, then the six array sensors. Any other result
        // keeps the previous readings.
        if(rst == null || rst.Length!=8)
        {
            return;
        }

        // Maps each 0..1 channel to 0..255. For example, 1.0 gives 255.1, which is clamped to 255,
        // and 0.5 gives 127.55, which is truncated to 127.
        myData.CSL = new Vector3Int((int)Mathf.Clamp(rst[0].r * 255.1f, 0, 255), (int)Mathf.Clamp(rst[0].g * 255.1f, 0, 255), (int)Mathf.Clamp(rst[0].b * 255.1f, 0, 255));
        myData.CSR = new Vector3Int((int)Mathf.Clamp(rst[1].r * 255.1f, 0, 255), (int)Mathf.Clamp(rst[1].g * 255.1f, 0, 255), (int)Mathf.Clamp(rst[1].b * 255.1f, 0, 255));

        for (int i = 0; i < 6; i++)
        {
            // Brightness is a weighted sum dominated by green. Pure red gives 0.22 × 255.1 ≈ 56,
            // pure green ≈ 178, and white 255.
            myData.IR[i] = (int)Mathf.Clamp((rst[2 + i].r * 0.22f + rst[2 + i].g * 0.70f + rst[2 + i].b * 0.08f) * 255.1f, 0, 255);
            myData.CSA[i] = new Vector3Int((int)Mathf.Clamp(rst[2 + i].r * 255.1f, 0, 255), (int)Mathf.Clamp(rst[2 + i].g * 255.1f, 0, 255), (int)Mathf.Clamp(rst[2 + i].b * 255.1f, 0, 255));
        }


    }



    /// <summary>
    /// Stores truncated integer speeds for packets and display, while CarController receives the
    /// original floats.
    /// </summary>
    public void SetSpeed(float leftSpeed, float RightSpeed, bool bBrake = false)
    {
        myData.SpeedL = (int)leftSpeed;
        myData.SpeedR = (int)RightSpeed;

        Disp_LSpeed = (int)leftSpeed;
        Disp_RSpeed = (int)RightSpeed;

        CarController.SetSpeed(leftSpeed, RightSpeed, bBrake);
    }

    int Disp_LSpeed;
    int Disp_RSpeed;
    int Disp_LED;

    /// <summary>
    /// Slot 0 is set to zero, then left speed, right speed and LED state follow; the array needs at
    /// least four entries.
    /// </summary>
    public void GetActuatorsDisp(int[] Actuators)
    {
        Actuators[0] = 0;
        Actuators[1] = Disp_LSpeed;
        Actuators[2] = Disp_RSpeed;
        Actuators[3] = Disp_LED;
    }

    /// <summary>
    /// Records the state for the sensor packet and display, then drives the LED component found on
    /// the BackLED object.
    /// </summary>
    public void SetLED(int LEDID, int state)
    {
        myData.LED = state;
        Disp_LED = state;

        Top_LED.SetState(state);
    }

    /// <summary>
    /// Replaced by every 0x82 command. It selects image sending in SendMSG and camera rendering in
    /// Update, and it is passed to the color sensor.
    /// </summary>
    MSG_AppID mCompetition = MSG_AppID.KS2;
    /// <summary>
    /// While true, FixedUpdate senses on every tick regardless of the quality level.
    /// </summary>
    bool bRescue = true;

    public void LED_SetOnColor(Color color)
    {
        Top_LED.SetOnColor(color);
    }

    public void LED_SetOffColor(Color color)
    {
        Top_LED.SetOffColor(color);
    }


    /// <summary>
    /// Registered in Start; every incoming message goes to ReceiveMSG, whose base header check
    /// rejects other entity IDs.
    /// </summary>
    private void MSG_Manager_ReceiveMsgEvent(byte[] msg)
    {
        int CmdID = 0;
        ReceiveMSG(msg, ref CmdID);
    }

    /// <summary>
    /// These getters return null when the part was not found during Awake.
    /// </summary>
    public Transform GetFwCamTr()
    {
        if (MainCamFwP == null) return null;
        return MainCamFwP.transform;
    }
    public Transform GetTopCamTr()
    {
        if (JPG_Cam == null) return null;
        return JPG_Cam.transform;
    }




    /// <summary>
    /// Walks the whole hierarchy depth first and matches exact object names. A parent is checked
    /// before its children, so if a name repeats, the last object visited wins. Parts that are not
    /// found stay null.
    /// </summary>
    private void FindAllGOs(Transform tr)
    {
        GameObject GO = tr.gameObject;

        if (GO.name.Equals("TopCam(Cam)"))
        {
            JPG_Cam = GO.GetComponent<Cam_JPG>();
        }

        if (GO.name.Equals("ColorSensor(Cam)"))
        {
            CS_Cam = GO.GetComponent<Cam_CS>();
        }

        if (GO.name.Equals("CS_Left_Pos"))
        {
            leftCS_Pos = GO;
        }

        if (GO.name.Equals("CS_Right_Pos"))
        {
            RightCS_Pos = GO;
        }

        if (GO.name.Equals("MainCamFwP"))
        {
            MainCamFwP = GO;
        }

        if (GO.name.Equals("LeftWheel"))
        {
            CarController.SetLeftWheel(GO);
        }

        if (GO.name.Equals("RightWheel"))
        {
            CarController.SetRightWheel(GO);
        }

        if (GO.name.Equals("Chassis"))
        {
            Body = GO;
        }

        if (GO.name.Equals("BackLED"))
        {
            Top_LED = GO.GetComponent<LEDColor>();
        }


        if (GO.name.Equals("WayPointEffect"))
        {
            wayPointEffect = GO.GetComponent<CLR_WayPointEffect>();
        }

        for (int i = 0; i < tr.transform.childCount; i++)
        {
            Transform childTr = tr.transform.GetChild(i);
            FindAllGOs(childTr);
        }
    }




    /// <summary>
    /// Wires the parts, sets the center of mass 0.1 above the local origin, and hands the Rigidbody
    /// to CarController.
    /// </summary>
    void Awake()
    {
        FindAllGOs(transform);

        Rigidbody rb = GetComponent<Rigidbody>();

        rb.centerOfMass = new Vector3(0, 0.1f, 0);

        CarController.SetRigidBody(rb);
    }




    /// <summary>
    /// Does nothing when no WayPointEffect child was found.
    /// </summary>
    public void PLayWP(int WP_ID, bool isTopCam)
    {
        if (wayPointEffect != null)
            wayPointEffect.PlayWP(WP_ID, this, isTopCam);
    }


    /// <summary>
    /// Builds the ray tables once, sets the LED to state 2, and registers for incoming messages.
    /// </summary>
    void Start()
    {
        InitUSOffset();

        SetLED(0, 2);

        MSG_Manager.AddMsgHandler(new MSG_Manager.ProcessMsgHandler(MSG_Manager_ReceiveMsgEvent));

        mEntityID = 6000 + RobID_Off;


        // Rectangles are fractions of the screen width and height. The laser strip starts 40%
        // across and 92% down, and is 30% wide and 1% tall. The camera view spans 0.7 to 1.0 on
        // both axes.
        LaserPara.xMin = 0.40f;
        LaserPara.yMin = 0.92f;

        LaserPara.width = 0.300f;
        LaserPara.height = 0.01f;

        CamPara.xMin = 0.70f;
        CamPara.yMin = 0.70f;

        CamPara.width = 0.300f;
        CamPara.height = 0.300f;

    }

    bool bShowLaser = false;
    public void ShowLaser(bool bShow)
    {
        bShowLaser = bShow;
    }

    Rect CamPara;
    Rect LaserPara;
        
    /// <summary>
    /// Draws the laser scan as a grayscale strip. Each column is one sample at brightness
    /// value/256, so misses (255) look near white and close hits look dark. Only samples 0..179 are
    /// drawn, repeated over eight rows.
    /// </summary>
    void OnGUI()
    {
        int w = Screen.width;
        int h = Screen.height;

        GUIStyle labelStyle = new GUIStyle();

        if (bShowLaser)
        {
            Color[] colors = new Color[180 * 8];
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 180; j++)
                {
                    try
                    {
                        float red = myData.LaserData[j] / 256.0f;
                        colors[180 * i + j] =  new Color(red, red, red);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }

            // laserTex must hold at least 180×8 pixels; Apply uploads the new pixels before the
            // strip is drawn.
            laserTex.SetPixels(0, 0, 180, 8, colors);
            laserTex.Apply();
            GUI.depth = 2;

            GUI.DrawTexture(new Rect(w * LaserPara.xMin, h * LaserPara.yMin, w * LaserPara.width, h * LaserPara.height), laserTex);

            labelStyle = new GUIStyle();
            labelStyle.alignment = TextAnchor.MiddleCenter;
            labelStyle.fontSize = (int)(h * 2.4f / 100.0f);
            labelStyle.normal.textColor = new Color(1, 1, 0, 1);

            // Places the caption just below the strip, with a font size of 2.4% of the screen
            // height.
            GUI.Label(new Rect(w * LaserPara.xMin, h * (LaserPara.yMin + LaserPara.height + 0.002f), w * LaserPara.width, h * 0.024f), "Laser Scanner", labelStyle);
        }

    }

    /// <summary>
    /// Zeroes both speeds with the brake on, then sets the world pose from Euler angles.
    /// </summary>
    public void Reset(Vector3 pos, Vector3 rot)
    {
        SetSpeed(0, 0, true);

        SetPose(pos, rot);
    }



    /// <summary>
    /// Writes the front range, the caller's time, then six IR flags that are 1 only when the value
    /// is above 128; the array needs at least eight entries.
    /// </summary>
    public void Get_GP_SensorData(int[] sensor_data, int Time)
    {
        sensor_data[0] = myData.USF;
        sensor_data[1] = Time;

        for (int i = 0; i < 6; i++)
        {
            if (myData.IR[i] > 128) sensor_data[2 + i] = 1;
            else sensor_data[2 + i] = 0;
        }
    }

    bool bUpdateEveryFrame = true;
    /// <summary>
    /// Sends the base pose messages first. For the listed modes it then sends a camera image (0x84)
    /// while holding jpg_Lock, followed by the layout (0x86) and the sensor packet (0x83), each
    /// built in _SendBuf from offset 0.
    /// </summary>
    protected override void SendMSG()
    {
        base.SendMSG();
        int offset;



        if (mCompetition == MSG_AppID.RSU ||
            mCompetition == MSG_AppID.DCU ||
                mCompetition == MSG_AppID.DSU ||
                mCompetition == MSG_AppID.KCU ||
                mCompetition == MSG_AppID.KSU
            )
        {
            lock (JPG_Cam.jpg_Lock)
            {
                /*take a image */
                byte[] image = JPG_Cam.Get_JPGData();
                if (image != null)
                {
                    MSG_Manager.AddMSG(EntityID, 0x84, image, image.Length, true);
                }
            }
        }

        offset = 0;

        // Uses the same field order that ReceiveMSG reads from 0x85, so this message reports the
        // current layout.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, bShowLaser);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, LaserPara.xMin);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, LaserPara.yMin);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, LaserPara.width);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, LaserPara.height);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, bShowFrontCam);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, CamPara.xMin);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, CamPara.yMin);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, CamPara.width);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, CamPara.height);

        MSG_Manager.AddMSG(EntityID, 0x86, _SendBuf, offset, true);

        offset = 0;

        // Sensor packet: tick, six IR flags (1 when above 127), left and right RGB bytes, then
        // 16-bit rotation, ranges, speeds and LED.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, UpdateTick);


        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[0] > 127 ? 1 : 0));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[1] > 127 ? 1 : 0));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[2] > 127 ? 1 : 0));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[3] > 127 ? 1 : 0));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[4] > 127 ? 1 : 0));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)(myData.IR[5] > 127 ? 1 : 0));

        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSL.x);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSL.y);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSL.z);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSR.x);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSR.y);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.CSR.z);

        myData.Rot = transform.eulerAngles;
        // Euler angles in degrees are truncated, so 359.7 becomes 359.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.Rot.x);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.Rot.y);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.Rot.z);

        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.USF);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.USL);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.USR);

        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.SpeedL);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.SpeedR);

        // The LED state fills two consecutive 16-bit slots.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.LED);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Int16)myData.LED);

        myData.RealTime = Time.realtimeSinceStartup;
        myData.SimuTime = RealPhysicsTime;

        MSG_Manager.AddToBuffer(ref offset, _SendBuf, myData.RealTime);
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, myData.SimuTime);
        // Marker positions are converted with To_RDS_Pos; both markers must have been found in
        // Awake.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, To_RDS_Pos(leftCS_Pos.transform.position));
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, To_RDS_Pos(RightCS_Pos.transform.position));

        // The laser sample count precedes the range bytes, each 0..255.
        MSG_Manager.AddToBuffer(ref offset, _SendBuf, myData.LaserData.Length);
        
        for(int i = 0; i < myData.LaserData.Length; i++)
        {
            MSG_Manager.AddToBuffer(ref offset, _SendBuf, (Byte)myData.LaserData[i]);
        }

        MSG_Manager.AddMSG(EntityID, 0x83, _SendBuf, offset, true);

    }



    /// <summary>
    /// The base call validates the header and applies pose commands; a negative result means the
    /// message is malformed or meant for another entity. The robot's payload starts after the
    /// 12-byte header.
    /// </summary>
    protected override int ReceiveMSG(byte[] msg, ref int msgCmdID)
    {
        int rst = base.ReceiveMSG(msg, ref msgCmdID);

        if (rst < 0) return rst;

        int offset = 12;

        if (msgCmdID == 0x82)
        {
            // 0x82 payload: four 16-bit fields (left speed, right speed, LED, then a fourth), a
            // 32-bit competition mode and a brake flag.
            int leftSpeed = MSG_Manager.ReadShort(msg, ref offset);
            int RightSpeed = MSG_Manager.ReadShort(msg, ref offset);
            int Led = MSG_Manager.ReadShort(msg, ref offset);
            int UseTController = MSG_Manager.ReadShort(msg, ref offset);

            mCompetition = (MSG_AppID)MSG_Manager.ReadInt(msg, ref offset);
            bool bBrake = MSG_Manager.ReadBool(msg, ref offset);
            SetSpeed(leftSpeed, RightSpeed, bBrake);
            SetLED(0, Led);

            return 0;
        }

        if (msgCmdID == 0x85)
        {
            // The 0x85 payload mirrors the 0x86 layout: laser flag and rectangle, then camera flag
            // and rectangle.
            bShowLaser = MSG_Manager.ReadBool(msg, ref offset);

            LaserPara.xMin = MSG_Manager.ReadFloat(msg, ref offset);
            LaserPara.yMin = MSG_Manager.ReadFloat(msg, ref offset);
            LaserPara.width = MSG_Manager.ReadFloat(msg, ref offset);
            LaserPara.height = MSG_Manager.ReadFloat(msg, ref offset);

            bShowFrontCam = MSG_Manager.ReadBool(msg, ref offset);

            if (JPG_Cam != null)
                JPG_Cam.SetShowJPG(bShowFrontCam);

            CamPara.xMin = MSG_Manager.ReadFloat(msg, ref offset);
            CamPara.yMin = MSG_Manager.ReadFloat(msg, ref offset);
            CamPara.width = MSG_Manager.ReadFloat(msg, ref offset);
            CamPara.height = MSG_Manager.ReadFloat(msg, ref offset);
            

            return 0;
        }




        return rst;
    }








    bool bShowFrontCam = false;
    /// <summary>
    /// In camera modes, or whenever the front camera is requested, renders the top camera each
    /// frame into CamPara scaled to the current screen.
    /// </summary>
    void Update()
    {

        int w = Screen.width;
        int h = Screen.height;

        if (mCompetition == MSG_AppID.RSU ||
            mCompetition == MSG_AppID.DCU ||
                mCompetition == MSG_AppID.DSU ||
                mCompetition == MSG_AppID.KCU ||
                mCompetition == MSG_AppID.KSU ||
                bShowFrontCam)
        {
            if (JPG_Cam != null)
            {
                JPG_Cam.Cam_Frame = Cam_Frame;
                JPG_Cam.SetShowRect(new Rect(CamPara.xMin * w, CamPara.yMin * h, CamPara.width * w, CamPara.height * h));
                JPG_Cam.bHasShadow = true;
                JPG_Cam.Cam_Render();
                JPG_Cam.SetShowJPG(bShowFrontCam);
            }
        }



    }






    /// <summary>
    /// Senses on every tick unless bRescue is false and the quality level is 2 or more. In that
    /// case the counter still advances, but odd ticks return early: tick 1 is skipped and tick 2
    /// runs.
    /// </summary>
    private void FixedUpdate()
    {
        if (bRescue || CLR_GOManager.GetQualityLevel() < 2)
        {
            bUpdateEveryFrame = true;
        }
        else
        {
            bUpdateEveryFrame = false;
        }

        UpdateTick++;
        if (!bUpdateEveryFrame)
        {
            if (UpdateTick % 2 == 1)
            {
                return;
            }
        }

        // Ranges and colors are refreshed before SendMSG, so each packet carries this tick's
        // readings.
        UpdateDistance();
        UpdateColorSensor();
        SendMSG();
    }

}
