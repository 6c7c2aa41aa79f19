/*
 * Drives the scene from Scene.Build through a loopback TCP connection. The constructor finds a
 * free port, builds and starts the scene, connects, and steps until the first message arrives.
 * Send frames each command as entity, command, length and payload. Step advances the scene once
 * and drains every buffered reply into latest, keeping only the newest payload per (entity,
 * command). Console.Error is redirected for the object's lifetime and checked in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The example's scene, driven as the controller does over loopback TCP, the loop stepped by hand.
// An exception that the player loop logs fails the test.
sealed class Sim : IDisposable
{
    public readonly GameObject Root;
    readonly TcpClient client;
    /// <summary>
    /// Keyed by (entity, command); each new reply replaces the previous payload for that key.
    /// </summary>
    readonly Dictionary<(int, int), byte[]> latest = new Dictionary<(int, int), byte[]>();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter stderr = Console.Error;

    public Sim()
    {
        Console.SetError(errors);
        // Port 0 makes the system pick a free port; the listener stops at once so the scene can
        // bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Root = Scene.Build(port);
        Root.BroadcastMessage("Awake");
        Root.BroadcastMessage("Start");
        client = new TcpClient("127.0.0.1", port);
        // The first received message shows that the scene's side of the connection is up.
        Until(() => latest.Count > 0);
    }

    public GameObject Find(string path)
    {
        Transform t = Root.transform;
        foreach (string name in path.Split('/'))
            t = t?.Find(name);
        return t?.gameObject;
    }

    public T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    public byte[] Latest(int entity, int cmd) { return latest.GetValueOrDefault((entity, cmd)); }

    public static byte[] Payload(params object[] fields)
    {
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        foreach (object f in fields)
        {
            if (f is bool b) w.Write(b);
            else if (f is short s) w.Write(s);
            else if (f is int i) w.Write(i);
            else if (f is float x) w.Write(x);
            else if (f is Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
            else if (f is Vector4 q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
            else { byte[] text = Encoding.UTF8.GetBytes((string)f); w.Write(text.Length); w.Write(text); }
        }
        return body.ToArray();
    }

    public void Send(int entity, int cmd, params object[] fields)
    {
        byte[] payload = Payload(fields);
        BinaryWriter w = new BinaryWriter(client.GetStream());
        w.Write(entity);
        w.Write(cmd);
        w.Write(payload.Length);
        w.Write(payload);
    }

    public void Step()
    {
        Scene.Step(Root);
        NetworkStream stream = client.GetStream();
        // Header layout is entity at offset 0, command at 4, payload length at 8.
        byte[] header = new byte[12];
        while (client.Available > 0)
        {
            // Available only shows that some bytes are buffered, so ReadExactly blocks until the
            // rest of a partly arrived message comes in.
            stream.ReadExactly(header);
            byte[] payload = new byte[BitConverter.ToInt32(header, 8)];
            stream.ReadExactly(payload);
            latest[(BitConverter.ToInt32(header, 0), BitConverter.ToInt32(header, 4))] = payload;
        }
    }

    // Steps until done holds, for five seconds at most.
    public void Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Step();
            if (done()) return;
            Thread.Sleep(5);
        } while (clock.Elapsed.TotalSeconds < 5);
        Assert.Fail("timed out");
    }

    public void Dispose()
    {
        Root.BroadcastMessage("OnDestroy");
        UnityEngine.Object.Destroy(Root);
        client.Dispose();
        // Stderr is restored before the assertion so later output goes to the real stream even
        // when the test fails.
        Console.SetError(stderr);
        Assert.Equal("", errors.ToString());
    }

    /// <summary>
    /// A null payload, meaning no reply yet, gives short.MinValue here and NaN in Float.
    /// </summary>
    public static short Short(byte[] b, int offset) { return b == null ? short.MinValue : BitConverter.ToInt16(b, offset); }
    public static float Float(byte[] b, int offset) { return b == null ? float.NaN : BitConverter.ToSingle(b, offset); }
}
