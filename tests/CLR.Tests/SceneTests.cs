/*
 * Tests the scene's other entities through the Sim harness, each test with its own Sim: the
 * autopilot robot 4000, the autopilot camera 4020, the picture board 4010, the main camera 1000,
 * the RSC field 6020, the signal 2000 and the splash image. Each sends a message, waits with Until
 * for its effect on the scene or for a reply read with Latest, then checks transforms, materials
 * or payloads. Tests that change Input.heldKeys or Screen.dpi put them back before they end.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Sim;

// The other entities of the example's scene, from the controller's side.
public class SceneTests
{
    [Fact]
    public void AutopilotBot_DrivesSetsItsLedAndResets()
    {
        using Sim sim = new Sim();
        HingeJoint left = sim.Get<HingeJoint>("AP_Bot/LeftWheel");
        Renderer led = sim.Get<Renderer>("AP_Bot/BackLED");
        // Fields: a reset flag, left 30, right -20, LED 0 and a final flag; wheels get speed times
        // 8, so 240 and -160.
        sim.Send(4000, 130, false, 30, -20, 0, false);
        sim.Until(() => left.motor.targetVelocity == 240);
        Assert.Equal(-160, sim.Get<HingeJoint>("AP_Bot/RightWheel").motor.targetVelocity);
        Assert.Equal(Color.white, led.material.color);

        // LED 1 turns the LED red; the same message with the reset flag true stops the wheels,
        // puts the bot at local (0, 0, 1.44) facing 180 degrees and sets the LED white despite LED
        // 1.
        sim.Send(4000, 130, false, 30, -20, 1, false);
        sim.Until(() => led.material.color.Equals(Color.red));
        sim.Send(4000, 130, true, 30, -20, 1, false);
        sim.Until(() => left.motor.targetVelocity == 0);
        Transform bot = sim.Find("AP_Bot").transform;
        Assert.Equal(new Vector3(0, 0, 1.44f), bot.localPosition);
        Assert.Equal(180, bot.eulerAngles.y, 3);
        Assert.Equal(Color.white, led.material.color);
    }

    /// <summary>
    /// Records the Sun's shadow mode and the shadow distance inside OnPreRender, which the stub's
    /// Camera.Render calls, so it sees the settings as they are mid-render.
    /// </summary>
    class ShadowProbe : MonoBehaviour
    {
        public LightShadows shadows = LightShadows.Soft;
        public float distance = -1;
        void OnPreRender() { shadows = GameObject.Find("Sun").GetComponent<Light>().shadows; distance = QualitySettings.shadowDistance; }
    }

    [Fact]
    public void AutopilotCamera_SendsAJpegWithShadowsOffOnlyDuringItsRender()
    {
        using Sim sim = new Sim();
        ShadowProbe probe = sim.Find("AP_Cam").AddComponent<ShadowProbe>();
        sim.Until(() => sim.Latest(4020, 120) != null);

        Assert.Equal(new byte[] { 0xff, 0xd8 }, sim.Latest(4020, 120)[0..2]);
        // During the render shadows were off and the distance 0; afterwards both are back at Soft
        // and 150.
        Assert.Equal(LightShadows.None, probe.shadows);
        Assert.Equal(0, probe.distance);
        Assert.Equal(LightShadows.Soft, sim.Get<Light>("Sun").shadows);
        Assert.Equal(150, QualitySettings.shadowDistance);
    }

    [Fact]
    public void PictureBoard_ShowsTheChosenMaterialAndIgnoresUnknownValues()
    {
        using Sim sim = new Sim();
        Renderer board = sim.Get<Renderer>("AP_Pic");
        // Two shorts pick the material: (1, 2) gives CN_F1S and (0, 0) gives EN_FS.
        sim.Send(4010, 110, (short)1, (short)2);
        sim.Until(() => board.material.name == "CN_F1S");
        sim.Send(4010, 110, (short)0, (short)0);
        sim.Until(() => board.material.name == "EN_FS");

        // Neither (0, 3) nor (2, 1) picks a material; the pose sent after them gives the test
        // something to wait on before checking that EN_FS stayed.
        sim.Send(4010, 110, (short)0, (short)3);
        sim.Send(4010, 110, (short)2, (short)1);
        sim.Send(4010, 0xcc, new Vector3(1, 1, 1), new Vector4(0, 0, 0, 1), new Vector3(1, 1, 1));
        sim.Until(() => board.transform.position.x == 1);
        Assert.Equal("EN_FS", board.material.name);
    }

    [Fact]
    public void MainCamera_TakesAPoseReportsItsViewAndSendsResetOnCtrlH()
    {
        using Sim sim = new Sim();
        // Two vectors, the first of which becomes the camera's position.
        sim.Send(1000, 0x50, new Vector3(0, 10, 0), new Vector3(0, 10, 4));
        sim.Until(() => Float(sim.Latest(1000, 0x51), 8) == 1);
        Assert.Equal(1, Float(sim.Latest(1000, 0x51), 4));
        Assert.Equal(new Vector3(0, 10, 0), sim.Find("Main Camera").transform.position);
        Assert.Null(sim.Latest(1000, 0x60));

        // Ctrl+H is held for exactly one Step and then cleared, since heldKeys is static and
        // shared with later tests.
        Input.heldKeys.Add(KeyCode.LeftControl);
        Input.heldKeys.Add(KeyCode.H);
        sim.Step();
        Input.heldKeys.Clear();
        sim.Until(() => sim.Latest(1001, 0x60) != null);
        // The reset message's payload is just the command 0x60.
        Assert.Equal(Payload(0x60), sim.Latest(1000, 0x60));
    }

    /// <summary>
    /// A block count of 2, then for each block a position, a size and a colour as Vector4.
    /// </summary>
    static readonly object[] Blocks =
    {
        2,
        new Vector3(1, 0, 2), new Vector3(0.5f, 0.1f, 0.5f), new Vector4(1, 0, 0, 1),
        new Vector3(-1, 0, 3), new Vector3(0.2f, 0.2f, 0.2f), new Vector4(0, 0, 1, 1)
    };

    /// <summary>
    /// Active flag, pose, material name and bundle name, followed by the blocks, spread into one
    /// flat array.
    /// </summary>
    static object[] Terrain(string material, string bundle)
    {
        object[] head = { true, new Vector3(1, 1, 1), new Vector4(0, 0, 0, 1), material, bundle };
        return [.. head, .. Blocks];
    }

    [Fact]
    public void RscField_TakesTheBundleMaterialAndBuildsColouredBlocks()
    {
        using Sim sim = new Sim();
        sim.Send(6020, 0x70, Terrain("RSC_Grass", "rsc_terrain"));
        sim.Until(() => sim.Find("RSC_Field/Ground/RSC_Cube1") != null);

        Assert.Equal("RSC_Grass", sim.Get<Renderer>("RSC_Field/RSC_BG").sharedMaterial.name);
        Transform block = sim.Find("RSC_Field/Ground/RSC_Cube0").transform;
        Assert.Equal(new Vector3(1, 0, 2), block.localPosition);
        // Size (0.5, 0.1, 0.5) becomes local scale (5, 1, 5), ten times larger; colour (1, 0, 0,
        // 1) is red and (0, 0, 1, 1) blue.
        Assert.Equal(new Vector3(5, 1, 5), block.localScale);
        Assert.Equal(Color.red, block.GetComponent<Renderer>().sharedMaterial.color);
        Assert.Equal(new Color(0, 0, 1), sim.Get<Renderer>("RSC_Field/Ground/RSC_Cube1").sharedMaterial.color);
        // The template RSC_Cube is hidden and keeps its white material, while the copies are named
        // RSC_Cube0 and RSC_Cube1.
        Assert.False(sim.Find("RSC_Field/Ground/RSC_Cube").activeSelf);
        Assert.Equal(Color.white, sim.Get<Renderer>("RSC_Field/Ground/RSC_Cube").sharedMaterial.color);

        // A second setup replaces the blocks with new ones, shown though the template is hidden.
        sim.Send(6020, 0x70, Terrain("RSC_Grass", "rsc_terrain"));
        sim.Until(() => sim.Find("RSC_Field/Ground/RSC_Cube0") != block.gameObject);
        // Three children, the template plus the two new blocks, so the first setup's blocks are
        // gone.
        Assert.Equal(3, sim.Find("RSC_Field/Ground").transform.childCount);
        Assert.True(sim.Find("RSC_Field/Ground/RSC_Cube1").activeSelf);
    }

    [Fact]
    public void RscField_ChangesNothingWithAMissingBundleOrNoMaterial()
    {
        using Sim sim = new Sim();
        // A bundle file that does not exist and an empty material name both leave the field as it
        // was; the 0xcc pose is what the test waits on.
        sim.Send(6020, 0x70, Terrain("RSC_Grass", "no_such_bundle"));
        sim.Send(6020, 0x70, Terrain("", "rsc_terrain"));
        sim.Send(6020, 0xcc, new Vector3(1, 1, 1), new Vector4(0, 0, 0, 1), new Vector3(1, 1, 1));
        sim.Until(() => sim.Find("RSC_Field").transform.position.x == 1);

        Assert.Equal("RSC_BG", sim.Get<Renderer>("RSC_Field/RSC_BG").sharedMaterial.name);
        Assert.Null(sim.Find("RSC_Field/Ground/RSC_Cube0"));
        Assert.True(sim.Find("RSC_Field/Ground/RSC_Cube").activeSelf);
    }

    [Fact]
    public void EnvEntity_TakesPoseAndBoardColourAndReportsEachStep()
    {
        using Sim sim = new Sim();
        GameObject signal = sim.Find("Signal");
        // Without any command the signal reports its pose; x reads -0.3 in the controller's frame.
        sim.Until(() => sim.Latest(2000, 0x3e) != null);
        Assert.Equal(-0.3f, Float(sim.Latest(2000, 0x3e), 1), 5);

        sim.Send(2000, 0x3d, false, new Vector3(1, 2, 3), new Vector4(0, 0, 0, 1));
        sim.Until(() => sim.Latest(2000, 0x3e)[0] == 0);
        Assert.False(signal.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), signal.transform.position);

        Renderer lamp = signal.GetComponent<Renderer>();
        Material shared = lamp.sharedMaterial;
        // The first 0x40 carries an index, true and two colours; later ones with false and only an
        // index switch between them, 1 giving blue and 0 grey.
        sim.Send(2000, 0x40, 1, true, new Vector3(0, 0, 1), new Vector3(0.5f, 0.5f, 0.5f));
        sim.Until(() => lamp.sharedMaterial.color.Equals(new Color(0, 0, 1)));
        sim.Send(2000, 0x40, 0, false);
        sim.Until(() => lamp.sharedMaterial.color.Equals(new Color(0.5f, 0.5f, 0.5f)));
        sim.Send(2000, 0x40, 1, false);
        sim.Until(() => lamp.sharedMaterial.color.Equals(new Color(0, 0, 1)));
        Assert.Equal(Color.white, shared.color);    // other objects with the material keep their colour
    }

    [Fact]
    public void SplashImage_GetsTheSpriteAndAScaleForTheScreenDpi()
    {
        // At 192 dpi the image scales to 0.5, the ratio 96/192; dpi is static, so finally puts
        // back 96.
        Screen.dpi = 192;
        try
        {
            using Sim sim = new Sim();
            Image image = sim.Get<Image>("Canvas/Image");
            Assert.Equal("Splash", image.sprite.name);
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), image.transform.localScale);
        }
        finally
        {
            Screen.dpi = 96;
        }
    }
}
