// Does Unity's part and no more: builds in code the scene that a scene file would hold, steps the
// player loop, and prints the scene in place of a screen.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Creates a named object under parent at the given offset. The parent is set before
    /// localPosition, so the offset is relative to the parent however the parent setter treats
    /// world values.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Gives the object a renderer with a material of its own, named after the argument. Print
    /// shows that name, and LEDColor needs this renderer to colour.
    /// </summary>
    static GameObject Mesh(GameObject go, string material)
    {
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = material };
        return go;
    }

    /// <summary>
    /// Adds a camera whose target texture is width by height with every pixel set to one colour,
    /// the picture the sensor scripts read back from that texture.
    /// </summary>
    static Camera Cam(GameObject go, int width, int height, Color picture)
    {
        Camera cam = go.AddComponent<Camera>();
        cam.targetTexture = new RenderTexture(width, height, 24);
        Array.Fill(cam.targetTexture.pixels, picture);
        return cam;
    }

    static void Wheels(GameObject bot)
    {
        // Shared by Bot and AP_Bot: two hinged wheels 0.6 to each side and a rear lamp, built with
        // Mesh so that LEDColor finds a renderer.
        Child(bot, "LeftWheel", -0.6f).AddComponent<HingeJoint>();
        Child(bot, "RightWheel", 0.6f).AddComponent<HingeJoint>();
        Mesh(Child(bot, "BackLED", 0, 0.6f, -0.8f), "LED").AddComponent<LEDColor>();
    }

    public static GameObject Build(int port)
    {
        GameObject root = new GameObject("Scene");
        // BroadcastMessage visits children in the order they were added. GOManager, as the first
        // child, gets Awake before every other object, so MSG_Manager is listening before their
        // scripts start. It also gets each FixedUpdate before any other object does.
        GameObject manager = Child(root, "GOManager");
        GameObject signal = Mesh(Child(root, "Signal", 3, 2, 8), "Signal");
        CLR_GOManager goManager = manager.AddComponent<CLR_GOManager>();
        goManager.Port = port;
        // Signal is EnvObjects[0], so its env entity has ID 2000.
        goManager.EnvObjects = new[] { signal };

        GameObject mainCam = Child(root, "Main Camera", 0, 8, -10);
        mainCam.AddComponent<Camera>();
        mainCam.AddComponent<CLR_MainCam>().Cam_Frame = new Texture2D(1, 1);
        GameObject globalCam = Child(root, "Global Camera", 0, 30, 0);
        // Turned 90 degrees about x, it looks straight down from 30 up. The rect shows it in the
        // bottom-right corner, 30% of the screen wide and high.
        globalCam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        globalCam.AddComponent<Camera>().rect = new Rect(0.7f, 0, 0.3f, 0.3f);
        CLR_MainCam global = globalCam.AddComponent<CLR_MainCam>();
        global.CamID = 1;
        global.Cam_Frame = new Texture2D(1, 1);

        // The robot faces +z; the Wall stands ahead of it.
        GameObject bot = Child(root, "Bot");
        bot.AddComponent<Rigidbody>();
        CLR_Bot clrBot = bot.AddComponent<CLR_Bot>();
        clrBot.laserTex = new Texture2D(180, 8);
        clrBot.Cam_Frame = new Texture2D(1, 1);
        BoxCollider chassis = Mesh(Child(bot, "Chassis", 0, 0.3f, 0), "Chassis").AddComponent<BoxCollider>();
        chassis.size = new Vector3(1.2f, 0.5f, 1.6f);
        Wheels(bot);
        // Cam_JPG sits on the camera's own object because Cam_Render finds the camera with
        // GetComponent.
        Cam(Child(bot, "TopCam(Cam)", 0, 1, 0.5f), 320, 240, Color.gray).gameObject.AddComponent<Cam_JPG>();
        // The colour sensors see green and white, the line sensors a dark line under the middle two.
        Camera cs = Cam(Child(bot, "ColorSensor(Cam)", 0, 0.2f, 0.7f), 8, 1, Color.white);
        // Pixel 0 is the left colour sensor and 1 the right. Pixels 4 and 5 are the third and
        // fourth of the six line sensors at 2 to 7.
        cs.targetTexture.pixels[0] = Color.green;
        cs.targetTexture.pixels[4] = cs.targetTexture.pixels[5] = Color.black;
        cs.gameObject.AddComponent<Cam_CS>();
        Child(bot, "CS_Left_Pos", -0.3f, 0, 0.7f);
        Child(bot, "CS_Right_Pos", 0.3f, 0, 0.7f);
        Child(bot, "MainCamFwP", 0, 1.5f, -2);
        GameObject effect = Child(bot, "WayPointEffect", 0, 2, 0);
        CLR_WayPointEffect wayPoints = effect.AddComponent<CLR_WayPointEffect>();
        // Fills every slot of the effect's txtWPs array, whatever its length.
        for (int i = 0; i < wayPoints.txtWPs.Length; i++)
            wayPoints.txtWPs[i] = new Texture2D(1, 1);
        Child(effect, "PS_Final").AddComponent<ParticleSystem>();

        // The chassis is 1.6 long, so its front is at z 0.8. The Wall's near face is at 5 minus
        // half of 1, that is 4.5, which puts it 3.7 ahead.
        Child(root, "Wall", 0, 0.5f, 5).AddComponent<BoxCollider>().size = new Vector3(10, 2, 1);

        GameObject apBot = Child(root, "AP_Bot", 20, 0, 0);
        apBot.AddComponent<Rigidbody>();
        apBot.AddComponent<CLR_AP_Bot>();
        Wheels(apBot);
        Light sun = Child(root, "Sun", 0, 50, 0).AddComponent<Light>();
        CLR_AP_Cam apCam = Child(root, "AP_Cam", 20, 5, -5).AddComponent<CLR_AP_Cam>();
        // The AP camera sits on AP_Cam itself, 160 by 120 and all green.
        apCam.curCamera = Cam(apCam.gameObject, 160, 120, Color.green);
        apCam.gSun = sun;
        CLR_AP_Pic pic = Mesh(Child(root, "AP_Pic", 25, 2, 5), "AP_Pic").AddComponent<CLR_AP_Pic>();
        pic.CN_F1P = new Material { name = "CN_F1P" };
        pic.CN_F1S = new Material { name = "CN_F1S" };
        pic.CN_FS = new Material { name = "CN_FS" };
        pic.EN_F1P = new Material { name = "EN_F1P" };
        pic.EN_F1S = new Material { name = "EN_F1S" };
        pic.EN_FS = new Material { name = "EN_FS" };

        GameObject field = Child(root, "RSC_Field", -30, 0, 0);
        field.AddComponent<CLR_RSC_Field>();
        Mesh(Child(field, "RSC_BG"), "RSC_BG");
        Mesh(Child(Child(field, "Ground"), "RSC_Cube"), "RSC_Cube");

        GameObject canvas = Child(root, "Canvas");
        CLR_SplashImage splash = canvas.AddComponent<CLR_SplashImage>();
        splash.canvas = canvas.AddComponent<Canvas>();
        splash.SplashImage2 = new Sprite { name = "Splash" };
        Child(canvas, "Image").AddComponent<Image>();
        return root;
    }

    // One frame of the player loop.
    public static void Step(GameObject root)
    {
        // There is one FixedUpdate per frame, and Program paces frames at Time.fixedDeltaTime
        // each, so physics time keeps up with the clock. Update runs next, so messages MSG_Manager
        // receives are handled after that frame's FixedUpdates. OnGUI draws last.
        root.BroadcastMessage("FixedUpdate");
        root.BroadcastMessage("Update");
        root.BroadcastMessage("OnGUI");
    }

    public static void Print(GameObject go, int depth = 0)
    {
        Transform t = go.transform;
        Renderer rd = go.GetComponent<Renderer>();
        // An object without a renderer gets no material text.
        string material = rd == null ? "" : $" material={rd.sharedMaterial.name} {rd.sharedMaterial.color}";
        // Position and rotation are world values and scale is local. Each level of depth adds two
        // spaces of indent.
        Console.WriteLine($"{new string(' ', 2 * depth)}{go.name} active={go.activeSelf} pos={t.position} rot={t.eulerAngles} scale={t.localScale}{material}");
        // Children print in the order they were added. Inactive objects print too, although
        // BroadcastMessage skips them.
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i).gameObject, depth + 1);
    }
}
