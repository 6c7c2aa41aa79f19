// Plain stand-in for the controller program. Connects to the simulator on 127.0.0.1:port and sends
// one message for each line of standard input: ENTITY CMD FIELD... (numbers decimal or 0x hex;
// fields b:1, s:-30, i:5, f:0.5, str:text), or `sleep SECONDS`. One second after input ends it
// prints, per entity and command received: count, payload length and the newest payload in hex.
// Usage: Controller [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 5050;

TcpClient client = null;
for (int attempt = 1; client == null; attempt++)
{
    try { client = new TcpClient("127.0.0.1", port); }
    catch (SocketException) when (attempt < 50) { Thread.Sleep(100); }
}
NetworkStream stream = client.GetStream();

var received = new SortedDictionary<(int entity, int cmd), (int count, byte[] payload)>();
new Thread(() =>
{
    try
    {
        byte[] header = new byte[12];
        while (true)
        {
            stream.ReadExactly(header);
            byte[] payload = new byte[BitConverter.ToInt32(header, 8)];
            stream.ReadExactly(payload);
            var key = (BitConverter.ToInt32(header, 0), BitConverter.ToInt32(header, 4));
            lock (received)
                received[key] = (received.GetValueOrDefault(key).count + 1, payload);
        }
    }
    catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException) { }
}) { IsBackground = true }.Start();

static int Number(string s)
{
    return s.StartsWith("0x") ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);
}

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "sleep")
    {
        Thread.Sleep((int)(double.Parse(words[1], CultureInfo.InvariantCulture) * 1000));
        continue;
    }

    MemoryStream body = new MemoryStream();
    BinaryWriter w = new BinaryWriter(body);
    foreach (string field in words.Skip(2))
    {
        string value = field.Substring(field.IndexOf(':') + 1);
        switch (field.Substring(0, field.IndexOf(':')))
        {
            case "b": w.Write((byte)(Number(value) != 0 ? 1 : 0)); break;
            case "s": w.Write((short)Number(value)); break;
            case "i": w.Write(Number(value)); break;
            case "f": w.Write(float.Parse(value, CultureInfo.InvariantCulture)); break;
            case "str": w.Write(Encoding.UTF8.GetByteCount(value)); w.Write(Encoding.UTF8.GetBytes(value)); break;
            default: throw new FormatException("unknown field " + field);
        }
    }
    byte[] msg = new byte[12 + body.Length];
    BitConverter.GetBytes(Number(words[0])).CopyTo(msg, 0);
    BitConverter.GetBytes(Number(words[1])).CopyTo(msg, 4);
    BitConverter.GetBytes((int)body.Length).CopyTo(msg, 8);
    body.ToArray().CopyTo(msg, 12);
    stream.Write(msg);
}

Thread.Sleep(1000);
lock (received)
{
    foreach (var (key, (count, payload)) in received)
    {
        byte[] shown = payload.Length > 512 ? payload.Take(32).ToArray() : payload;
        Console.WriteLine($"{key.entity} 0x{key.cmd:x} count={count} len={payload.Length} {Convert.ToHexString(shown)}{(shown.Length < payload.Length ? "..." : "")}");
    }
}
client.Close();
