// Does Unity's part and no more: builds the scene, broadcasts Awake and Start, runs the player loop
// at 50 frames a second until Ctrl+C or the given seconds, then broadcasts OnDestroy and prints the
// scene. Usage: example [port] [seconds]
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

int port = args.Length > 0 ? int.Parse(args[0]) : 5050;
double seconds = args.Length > 1 ? double.Parse(args[1]) : double.PositiveInfinity;

GameObject root = Scene.Build(port);
root.BroadcastMessage("Awake");
root.BroadcastMessage("Start");

bool stop = false;
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };

Stopwatch clock = Stopwatch.StartNew();
for (int frame = 1; !stop && clock.Elapsed.TotalSeconds < seconds; frame++)
{
    // Keys typed in the terminal are held for one frame.
    while (!Console.IsInputRedirected && Console.KeyAvailable)
    {
        ConsoleKeyInfo key = Console.ReadKey(true);
        char c = char.ToLowerInvariant(key.KeyChar);
        if ((key.Modifiers & ConsoleModifiers.Control) != 0 || key.KeyChar == 8)
            Input.heldKeys.Add(KeyCode.LeftControl);
        if (key.KeyChar == 8)
            Input.heldKeys.Add(KeyCode.H);
        else if (c >= 'a' && c <= 'z')
            Input.heldKeys.Add((KeyCode)c);
    }

    Scene.Step(root);
    Input.heldKeys.Clear();

    int wait = (int)(frame * 1000 * Time.fixedDeltaTime - clock.ElapsedMilliseconds);
    if (wait > 0)
        Thread.Sleep(wait);
}

root.BroadcastMessage("OnDestroy");
Scene.Print(root);
