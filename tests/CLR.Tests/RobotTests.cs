/*
 * Drives the robot entity 6000 through the Sim harness: each test sends controller messages with
 * Send, waits with Until for a condition, then reads the newest message the robot sent back with
 * Latest and decodes fields at byte offsets with Short and Float. The messages used are 0x82 to
 * drive, 0x83 for the sensor report, 0x84 for the camera JPEG, 0x85 and 0x86 for display settings
 * and 0x3d and 0x3e for pose. The last test calls CLR_Bot's public methods directly. Each test
 * builds its own Sim in a using block.
 */
using System;
using UnityEngine;
using Xunit;
using static Sim;

// The robot's jobs, entity 6000, from the controller's side.
public class RobotTests
{
    [Fact]
    public void Drive_SetsWheelMotorsAndLedAndEchoesThemIn0x83()
    {
        using Sim sim = new Sim();
        // Arguments in order: left speed 50, right -150, LED 1, a fourth short 0, an int 0 and a
        // final flag false; the report echoes the first three at offsets 28, 30 and 32.
        sim.Send(6000, 0x82, (short)50, (short)-150, (short)1, (short)0, 0, false);
        sim.Until(() => Short(sim.Latest(6000, 0x83), 28) == 50);

        byte[] report = sim.Latest(6000, 0x83);
        Assert.Equal(-150, Short(report, 30));
        Assert.Equal(1, Short(report, 32));
        // Wheel targets are speed times 8, capped at ±800: 50 gives 400, while -150 gives -1200
        // and is held at -800.
        Assert.Equal(400, sim.Get<HingeJoint>("Bot/LeftWheel").motor.targetVelocity);
        Assert.Equal(-800, sim.Get<HingeJoint>("Bot/RightWheel").motor.targetVelocity);
        Assert.Equal(Color.red, sim.Get<Renderer>("Bot/BackLED").material.color);

        // This all-zero command, sent with the final flag true, brings the echoed LED value to 0
        // and the LED back to white.
        sim.Send(6000, 0x82, (short)0, (short)0, (short)0, (short)0, 0, true);
        sim.Until(() => Short(sim.Latest(6000, 0x83), 32) == 0);
        Assert.Equal(Color.white, sim.Get<Renderer>("Bot/BackLED").material.color);
    }

    [Fact]
    public void SensorReport_MeasuresTheWallReadsTheSensorCameraAndKeepsTime()
    {
        using Sim sim = new Sim();
        // The first report arrives on its own, without any command.
        sim.Until(() => sim.Latest(6000, 0x83) != null);
        byte[] report = sim.Latest(6000, 0x83);

        Assert.Equal(new byte[] { 1, 1, 0, 0, 1, 1 }, report[4..10]);
        Assert.Equal(new byte[] { 0, 255, 0, 255, 255, 255 }, report[10..16]);
        Assert.InRange(Short(report, 22), 36, 37);          // front ultrasonic: the Wall 3.7 ahead
        Assert.InRange(Short(report, 24), 48, 50);          // left fan: its nearest ray at 129 degrees
        // The int at 68 counts the laser bytes that follow from offset 72, one per ray, so indices
        // run 0 to 180 with 90 in the middle; 255 stands for no hit.
        Assert.Equal(181, BitConverter.ToInt32(report, 68));
        Assert.Equal(255, report[72]);                      // the ray to the left sees nothing
        Assert.Equal(Short(report, 22), report[72 + 90]);   // straight ahead
        Assert.Equal(0.03f, Float(report, 44), 4);          // left colour sensor in the controller's frame
        Assert.Equal(0.07f, Float(report, 52), 4);

        // Rotating the body directly, with no command, is enough: the next report, a new array,
        // gives the yaw 30 at offset 18.
        sim.Find("Bot").transform.eulerAngles = new Vector3(0, 30, 0);
        sim.Until(() => sim.Latest(6000, 0x83) != report);
        byte[] later = sim.Latest(6000, 0x83);
        Assert.Equal(30, Short(later, 18));
        Assert.Equal(39, Short(later, 24));                 // left fan: its 129-degree ray from 0.58 before the Wall
        // The short at offset 0 counts steps and the float at 40 is a clock: between two reports
        // the clock advances by the step difference times 0.02, so 5 steps make 0.1.
        Assert.Equal((Short(later, 0) - Short(report, 0)) * 0.02f, Float(later, 40) - Float(report, 40), 3);
    }

    [Fact]
    public void DisplaySettings_AreEchoedAndTheLaserStripIsDrawn()
    {
        using Sim sim = new Sim();
        // Ten settings values; the echo in 0x86 must equal the same payload byte for byte, and its
        // first byte, from the leading true, is what the wait watches.
        object[] settings = { true, 0.1f, 0.2f, 0.3f, 0.05f, true, 0.5f, 0.6f, 0.25f, 0.25f };
        sim.Send(6000, 0x85, settings);
        sim.Until(() => sim.Latest(6000, 0x86)?[0] == 1);

        Assert.Equal(Payload(settings), sim.Latest(6000, 0x86));
        Color[] strip = sim.Find("Bot").GetComponent<CLR_Bot>().laserTex.GetPixels();
        byte[] report = sim.Latest(6000, 0x83);
        // The strip stores laser bytes divided by 256: ray 0's 255 (no hit) becomes 255/256 in the
        // red channel of pixel 0, and ray 90's byte appears in the green channel at index 7 * 180
        // + 90.
        Assert.Equal(255 / 256f, strip[0].r);
        Assert.Equal(report[72 + 90] / 256f, strip[7 * 180 + 90].g);
    }

    [Fact]
    public void CameraPicture_IsSentOnlyOutsideKS2()
    {
        using Sim sim = new Sim();
        // Five steps with no command produce no 0x84 picture.
        for (int i = 0; i < 5; i++)
            sim.Step();
        Assert.Null(sim.Latest(6000, 0x84));

        // The same drive message with its int field set to 1 brings a picture; a JPEG starts with
        // the marker FF D8 and ends with FF D9.
        sim.Send(6000, 0x82, (short)0, (short)0, (short)0, (short)0, 1, false);
        sim.Until(() => sim.Latest(6000, 0x84) != null);
        byte[] jpeg = sim.Latest(6000, 0x84);
        Assert.Equal(new byte[] { 0xff, 0xd8 }, jpeg[0..2]);
        Assert.Equal(new byte[] { 0xff, 0xd9 }, jpeg[^2..]);
    }

    [Fact]
    public void Pose_MovesAndScalesEntitiesAndIsReportedIn0x3e()
    {
        using Sim sim = new Sim();
        Quaternion turn = Quaternion.Euler(new Vector3(0, 90, 0));
        // A pose is an active flag, a position and a rotation packed as a Vector4 (x, y, z, w);
        // here a quarter turn about Y.
        sim.Send(6000, 0x3d, true, new Vector3(1, 0, 2), new Vector4(turn.x, turn.y, turn.z, turn.w));
        sim.Send(4010, 0xcc, new Vector3(5, 1, 5), new Vector4(0, 0, 0, 1), new Vector3(2, 3, 4));
        // Offset 1 is read because byte 0 holds the active flag; the report mirrors x and scales
        // lengths by a tenth, so 1 becomes -0.1.
        sim.Until(() => Float(sim.Latest(6000, 0x3e), 1) == -0.1f && sim.Find("AP_Pic").transform.localScale.x == 2);

        // The quaternion comes back with y and z negated, the mirrored form of the same turn,
        // while the body itself faces 90 degrees.
        Assert.Equal(Payload(true, new Vector3(-0.1f, 0, 0.2f), new Vector4(turn.x, -turn.y, -turn.z, turn.w)), sim.Latest(6000, 0x3e));
        Assert.Equal(90, sim.Find("Bot").transform.eulerAngles.y, 3);
        Transform pic = sim.Find("AP_Pic").transform;
        Assert.Equal(new Vector3(5, 1, 5), pic.position);
        Assert.Equal(new Vector3(2, 3, 4), pic.localScale);

        // While the controller steps the physics, each entity also reports its scale, in a 0xcc.
        Physics.autoSimulation = false;
        // autoSimulation is static, so it is put back in finally even if the wait fails, keeping
        // later tests on automatic physics.
        try { sim.Until(() => sim.Latest(4010, 0xcc) != null); }
        finally { Physics.autoSimulation = true; }
        // The scale report follows the same mirror: position (5, 1, 5) gives (-0.5, 0.1, 0.5), the
        // identity rotation gives (0, -0, -0, 1), and scale (2, 3, 4) is multiplied by 10 to (20,
        // 30, 40).
        Assert.Equal(Payload(new Vector3(-0.5f, 0.1f, 0.5f), new Vector4(0, -0f, -0f, 1), new Vector3(20, 30, 40)), sim.Latest(4010, 0xcc));

        // An inactive pose hides the body, which the wait detects through activeSelf.
        sim.Send(6000, 0x3d, false, new Vector3(1, 0, 2), new Vector4(0, 0, 0, 1));
        sim.Until(() => !sim.Find("Bot").activeSelf);
    }

    [Fact]
    public void PublicCalls_ResetPlayWaypointsAndReadSensorsAndActuators()
    {
        using Sim sim = new Sim();
        CLR_Bot bot = sim.Get<CLR_Bot>("Bot");
        sim.Send(6000, 0x82, (short)40, (short)60, (short)1, (short)0, 0, false);
        // 40 times 8 is 320, the sign that the command has reached the wheels.
        sim.Until(() => sim.Get<HingeJoint>("Bot/LeftWheel").motor.targetVelocity == 320);

        int[] actuators = new int[4];
        bot.GetActuatorsDisp(actuators);
        // A leading 0 followed by the echoed left, right and LED values.
        Assert.Equal(new[] { 0, 40, 60, 1 }, actuators);
        int[] sensors = new int[8];
        bot.Get_GP_SensorData(sensors, 77);
        // Slot 0 is the front ultrasonic short from offset 22, slot 1 the 77 passed in, and slots
        // 2 to 7 repeat report bytes 4 to 9 (1, 1, 0, 0, 1, 1).
        Assert.Equal(new[] { Short(sim.Latest(6000, 0x83), 22), 77, 1, 1, 0, 0, 1, 1 }, sensors);

        sim.Get<Rigidbody>("Bot").velocity = new Vector3(3, 0, 0);
        // Reset stops the wheels, clears the body's velocity and places it at the given position.
        bot.Reset(new Vector3(5, 0, 6), new Vector3(0, 90, 0));
        Assert.Equal(0, sim.Get<HingeJoint>("Bot/LeftWheel").motor.targetVelocity);
        Assert.Equal(new Vector3(0, 0, 0), sim.Get<Rigidbody>("Bot").velocity);
        Assert.Equal(new Vector3(5, 0, 6), sim.Find("Bot").transform.position);

        ParticleSystem particles = sim.Get<ParticleSystem>("Bot/WayPointEffect/PS_Final");
        // PLayWP with 3 and false leaves PS_Final stopped, while 20 with true plays it; a Step
        // runs between each call and its check.
        bot.PLayWP(3, false);
        sim.Step();
        Assert.False(particles.isPlaying);
        bot.PLayWP(20, true);
        sim.Step();
        Assert.True(particles.isPlaying);
    }
}
