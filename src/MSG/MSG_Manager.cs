using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CLR.MSG
{
    /// <summary>
    /// Carries the messages between the entities and the controller over loopback TCP. A message is
    /// a 12-byte header, three little-endian ints (entity ID, command ID, payload length), then the
    /// payload; the header's length frames each message on the stream.
    /// </summary>
    public static class MSG_Manager
    {
        public delegate void ProcessMsgHandler(byte[] msg);

        static readonly List<ProcessMsgHandler> handlers = new List<ProcessMsgHandler>();
        static readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();
        static readonly List<byte[]> outgoing = new List<byte[]>();

        static TcpListener listener;
        static TcpClient controller;

        public static void AddMsgHandler(ProcessMsgHandler handler)
        {
            handlers.Add(handler);
        }

        /// <summary>
        /// Queues header + the first len bytes of data for the controller. With bReplace a
        /// still-queued message of the same entity and command is replaced, so the controller gets
        /// the newest state once.
        /// </summary>
        public static void AddMSG(int entityID, int cmdID, byte[] data, int len, bool bReplace)
        {
            byte[] msg = new byte[12 + len];
            BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(0), entityID);
            BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(4), cmdID);
            BinaryPrimitives.WriteInt32LittleEndian(msg.AsSpan(8), len);
            Array.Copy(data, 0, msg, 12, len);

            int old = bReplace ? outgoing.FindIndex(m => BitConverter.ToInt32(m, 0) == entityID && BitConverter.ToInt32(m, 4) == cmdID) : -1;
            if (old >= 0)
                outgoing[old] = msg;
            else
                outgoing.Add(msg);
        }

        // Each AddToBuffer writes little-endian at offset and advances it.
        public static void AddToBuffer(ref int offset, byte[] buf, bool value)
        {
            buf[offset++] = (byte)(value ? 1 : 0);
        }

        public static void AddToBuffer(ref int offset, byte[] buf, byte value)
        {
            buf[offset++] = value;
        }

        public static void AddToBuffer(ref int offset, byte[] buf, short value)
        {
            BinaryPrimitives.WriteInt16LittleEndian(buf.AsSpan(offset), value);
            offset += 2;
        }

        public static void AddToBuffer(ref int offset, byte[] buf, int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(buf.AsSpan(offset), value);
            offset += 4;
        }

        public static void AddToBuffer(ref int offset, byte[] buf, float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(buf.AsSpan(offset), value);
            offset += 4;
        }

        public static void AddToBuffer(ref int offset, byte[] buf, Vector3 value)
        {
            AddToBuffer(ref offset, buf, value.x);
            AddToBuffer(ref offset, buf, value.y);
            AddToBuffer(ref offset, buf, value.z);
        }

        public static void AddToBuffer(ref int offset, byte[] buf, Vector4 value)
        {
            AddToBuffer(ref offset, buf, (Vector3)value);
            AddToBuffer(ref offset, buf, value.w);
        }

        // Each Read reads little-endian at offset and advances it.
        public static bool ReadBool(byte[] msg, ref int offset)
        {
            return msg[offset++] != 0;
        }

        public static short ReadShort(byte[] msg, ref int offset)
        {
            short value = BinaryPrimitives.ReadInt16LittleEndian(msg.AsSpan(offset));
            offset += 2;
            return value;
        }

        public static int ReadInt(byte[] msg, ref int offset)
        {
            int value = BinaryPrimitives.ReadInt32LittleEndian(msg.AsSpan(offset));
            offset += 4;
            return value;
        }

        public static float ReadFloat(byte[] msg, ref int offset)
        {
            float value = BinaryPrimitives.ReadSingleLittleEndian(msg.AsSpan(offset));
            offset += 4;
            return value;
        }

        public static Vector3 ReadVector3D(byte[] msg, ref int offset)
        {
            return new Vector3(ReadFloat(msg, ref offset), ReadFloat(msg, ref offset), ReadFloat(msg, ref offset));
        }

        public static Vector4 ReadVector4D(byte[] msg, ref int offset)
        {
            return new Vector4(ReadFloat(msg, ref offset), ReadFloat(msg, ref offset), ReadFloat(msg, ref offset), ReadFloat(msg, ref offset));
        }

        // An int byte count, then the UTF-8 bytes.
        public static string ReadString(byte[] msg, ref int offset)
        {
            int len = ReadInt(msg, ref offset);
            string value = Encoding.UTF8.GetString(msg, offset, len);
            offset += len;
            return value;
        }

        /// <summary>
        /// Listens on loopback TCP port; a background thread accepts one controller at a time, a
        /// new one replacing the old.
        /// </summary>
        public static void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Debug.Log("MSG_Manager: listening on 127.0.0.1:" + port);
            TcpListener myListener = listener;
            new Thread(() => Accept(myListener)) { IsBackground = true }.Start();
        }

        static void Accept(TcpListener myListener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = myListener.AcceptTcpClient();
                    Interlocked.Exchange(ref controller, client)?.Close();
                    new Thread(() => Read(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the listener was stopped
            }
        }

        static void Read(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                byte[] header = new byte[12];
                while (true)
                {
                    stream.ReadExactly(header);
                    byte[] msg = new byte[12 + BitConverter.ToInt32(header, 8)];
                    header.CopyTo(msg, 0);
                    stream.ReadExactly(msg, 12, msg.Length - 12);
                    received.Enqueue(msg);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the connection was closed or replaced
            }
        }

        /// <summary>
        /// On the main thread: hands each received message to every handler in order, then writes
        /// the queued messages to the controller (dropped while none is connected).
        /// </summary>
        public static void Update()
        {
            while (received.TryDequeue(out byte[] msg))
            {
                foreach (ProcessMsgHandler handler in handlers.ToArray())
                    handler(msg);
            }

            TcpClient client = controller;
            try
            {
                if (client != null)
                    foreach (byte[] msg in outgoing)
                        client.GetStream().Write(msg);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                Interlocked.CompareExchange(ref controller, null, client);
            }
            outgoing.Clear();
        }

        public static void Stop()
        {
            listener?.Stop();
            listener = null;
            Interlocked.Exchange(ref controller, null)?.Close();
            handlers.Clear();
            received.Clear();
            outgoing.Clear();
        }
    }
}
