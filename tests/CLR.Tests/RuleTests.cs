/*
 * Unit tests that build bare GameObjects and call the rule classes directly, without the Sim:
 * CarControl's speed-to-motor mapping, CLR_Entity's header checks through a subclass, and
 * AI_Node's rule string parsing, saving and matching. The assembly attribute turns off parallel
 * runs for all test classes, because they share static stub state such as Screen.dpi,
 * Input.heldKeys and Physics.autoSimulation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void CarControl_ClampsSpeedsIntoTheMotorsAndBrakesOnlyOnAZeroRequest()
    {
        GameObject body = new GameObject("Car");
        Rigidbody rb = body.AddComponent<Rigidbody>();
        GameObject left = new GameObject("LeftWheel"), right = new GameObject("RightWheel");
        HingeJoint lj = left.AddComponent<HingeJoint>(), rj = right.AddComponent<HingeJoint>();
        CarControl car = new CarControl();
        car.SetRigidBody(rb);
        car.SetLeftWheel(left);
        car.SetRightWheel(right);

        // Motor target is speed times 8 clamped to ±800: 150 gives 1200, held at 800; -30 gives
        // -240; -500 gives -4000, held at -800.
        car.SetSpeed(150, -30);
        Assert.Equal(800, lj.motor.targetVelocity);
        Assert.Equal(-240, rj.motor.targetVelocity);
        car.SetSpeed(-500, 0);
        Assert.Equal(-800, lj.motor.targetVelocity);
        Assert.Equal(0, rj.motor.targetVelocity);

        rb.velocity = new Vector3(1, 2, 3);
        rb.angularVelocity = new Vector3(4, 5, 6);
        // A zero request without the brake flag leaves the body's motion alone; with the flag it
        // also zeroes velocity and angular velocity besides the motors.
        car.SetSpeed(0, 0, false);
        Assert.Equal(1, rb.velocity.x);
        car.SetSpeed(0, 0, true);
        Assert.Equal(0, rb.velocity.x);
        Assert.Equal(0, rb.angularVelocity.z);
        Assert.Equal(0, lj.motor.targetVelocity);
    }

    class Probe : CLR_Entity
    {
        /// <summary>
        /// Exposes the protected ReceiveMSG; its command out value is dropped.
        /// </summary>
        public int Receive(byte[] msg) { int cmd = 0; return ReceiveMSG(msg, ref cmd); }
        /// <summary>
        /// Entity 7 is the only ID this probe accepts.
        /// </summary>
        public Probe() { mEntityID = 7; }
    }

    /// <summary>
    /// Three ints form the 12-byte header, entity, command and declared payload length, followed by
    /// payload zero bytes.
    /// </summary>
    static byte[] Message(int entity, int cmd, int len, int payload)
    {
        byte[] msg = new byte[12 + payload];
        BitConverter.GetBytes(entity).CopyTo(msg, 0);
        BitConverter.GetBytes(cmd).CopyTo(msg, 4);
        BitConverter.GetBytes(len).CopyTo(msg, 8);
        return msg;
    }

    [Fact]
    public void CLR_Entity_RejectsOtherEntitiesShortMessagesAndWrongLengths()
    {
        Probe probe = new GameObject("Probe").AddComponent<Probe>();

        // A message is taken only when the entity matches, there are at least 12 bytes and the
        // declared length equals the bytes after the header; the result is that length, otherwise
        // -1.
        Assert.Equal(4, probe.Receive(Message(7, 0x99, 4, 4)));
        Assert.Equal(-1, probe.Receive(Message(8, 0x99, 4, 4)));
        Assert.Equal(-1, probe.Receive(new byte[11]));
        Assert.Equal(-1, probe.Receive(null));
        Assert.Equal(-1, probe.Receive(Message(7, 0x99, 5, 4)));
        Assert.Equal(-1, probe.Receive(Message(7, 0x99, 3, 4)));
    }

    /// <summary>
    /// Name, then eight sensor ranges as min,max pairs, then four actuator values: 1 + 16 + 4 = 21
    /// fields, so sensor 1 is 5..50 and sensor 6 is 1..1.
    /// </summary>
    const string Rule = "Turn,0,100,5,50,0,1,1,1,0,0,0,1,1,1,0,0,-30,40,1,0";

    [Fact]
    public void AI_Node_ParsesARuleOntoItsButton()
    {
        GameObject button = new GameObject("Node");
        GameObject label = new GameObject("Text");
        label.transform.parent = button.transform;
        Text text = label.AddComponent<Text>();
        // The rule name is expected on the Text component of the button's child.
        AI_Node node = new AI_Node { NodeButton = button.AddComponent<Button>() };

        node.ParserAIString(Rule);

        Assert.Equal("Turn", node.Name);
        Assert.Equal("Turn", text.text);
        Assert.Equal(5, node.Sensors[1].Min);
        Assert.Equal(50, node.Sensors[1].Max);
        Assert.Equal(1, node.Sensors[6].Min);
        Assert.Equal(new[] { -30, 40, 1, 0 }, node.Actuators);
    }

    [Fact]
    public void AI_Node_RoundTripsAndIgnoresAWrongFieldCount()
    {
        AI_Node node = new AI_Node();
        node.ParserAIString(Rule);
        string saved = node.ToAIString();
        // Saved rules end with a semicolon, which is trimmed before parsing again.
        Assert.EndsWith(";", saved);

        AI_Node copy = new AI_Node();
        copy.ParserAIString(saved.TrimEnd(';'));
        Assert.Equal(Rule, copy.ToAIString().TrimEnd(';'));

        // Four fields and twenty-two fields are both ignored, leaving the earlier rule intact.
        copy.ParserAIString("Short,1,2,3");
        copy.ParserAIString(Rule + ",9");
        Assert.Equal(Rule, copy.ToAIString().TrimEnd(';'));
    }

    [Fact]
    public void AI_Node_CheckNodeFillsTheActuatorsOnlyOnAMatch()
    {
        AI_Node node = new AI_Node();
        node.ParserAIString(Rule);
        int[] actuators = { 9, 9, 9, 9 };

        // Sensor 1 at 51 is over its max of 50, so there is no match and the actuators stay
        // untouched; an array of three readings also fails.
        Assert.False(node.CheckNode(new[] { 0, 51, 1, 1, 0, 0, 1, 1 }, actuators));
        Assert.Equal(new[] { 9, 9, 9, 9 }, actuators);
        Assert.False(node.CheckNode(new[] { 0, 50, 1 }, actuators));
        Assert.Equal(new[] { 9, 9, 9, 9 }, actuators);

        // Every reading sits inside its inclusive range, for example 100 in 0..100, 5 in 5..50, 1
        // in 1..1 and 0 in 0..0, so the four actuators are copied out.
        Assert.True(node.CheckNode(new[] { 100, 5, 0, 1, 0, 0, 1, 0 }, actuators));
        Assert.Equal(new[] { -30, 40, 1, 0 }, actuators);
    }
}
