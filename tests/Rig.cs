using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene on a fresh engine, a settings folder of its own, and the console's side:
/// packets sent over UDP to port 38998 and frames run until the game manager has taken them.
/// </summary>
public class Rig : IDisposable
{
    public const float Dt = 1f / 60;
    public ExampleScene Scene;
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "visualizer-tests-" + Environment.ProcessId);

    public Rig(bool keepSave = false)
    {
        Application.persistentDataPath = Folder;
        if (!keepSave && Directory.Exists(Folder))
            Directory.Delete(Folder, true);
        Host.Reset();
        Scene = ExampleScene.Build();
        Scene.Activate();
        Frames(2);
        // The receiver binds its port on its own thread.
        for (int i = 0; i < 500 && !Listening(); i++)
            Thread.Sleep(10);
    }

    static bool Listening()
    {
        return IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == UDPReceive.PORT);
    }

    public static void Near(Color expected, Color actual)
    {
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.01f,
            "expected " + expected + ", got " + actual);
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    public void Dispose()
    {
        Host.Reset();
    }

    public void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Scene.Frame(Dt);
    }

    /// <summary>One user action, as the example takes it, then the frames it needs.</summary>
    public void Do(string line, int frames = 8)
    {
        Assert.Null(Scene.Handle(line));
        Frames(frames);
    }

    /// <summary>Sends the packets and waits until all are queued; no frame runs here.</summary>
    public void Queue(params byte[][] packets)
    {
        long expected = Scene.UDPReceive.packetsReceived + packets.Length;
        using (UdpClient udp = new UdpClient())
            foreach (byte[] p in packets)
                udp.Send(p, p.Length, "localhost", UDPReceive.PORT);
        for (int i = 0; i < 500 && Scene.UDPReceive.packetsReceived < expected; i++)
            Thread.Sleep(10);
        Assert.True(expected == Scene.UDPReceive.packetsReceived, "received " + Scene.UDPReceive.packetsReceived + " " + Scene.UDPReceive.lastError);
    }

    /// <summary>Sends the packets and runs one frame, which handles them all.</summary>
    public void Send(params byte[][] packets)
    {
        Queue(packets);
        Frames(1);
    }

    /// <summary>The root that GameManager builds the rig under.</summary>
    public Transform Root
    {
        get
        {
            foreach (GameObject go in Host.Roots)
                if (go.name == "Ixdevia")
                    return go.transform;
            return null;
        }
    }

    /// <summary>A part of the rig by its path under the root, which must exist.</summary>
    public Transform Find(string path)
    {
        Transform t = Root.Find(path);
        Assert.True(t != null, "no " + path);
        return t;
    }
}

/// <summary>The console's packets, little-endian as IxdeviaDataProcessor reads them.</summary>
public class Packet
{
    readonly List<byte> m_bytes = new List<byte>();

    public Packet(char type) { m_bytes.Add((byte)type); }

    public Packet U8(int v) { m_bytes.Add((byte)v); return this; }
    public Packet U16(int v) { return U8(v).U8(v >> 8); }
    public Packet U32(long v) { return U16((int)v).U16((int)(v >> 16)); }
    public Packet F32(float v) { m_bytes.AddRange(BitConverter.GetBytes(v)); return this; }
    public Packet Raw(byte[] b) { m_bytes.AddRange(b); return this; }
    public byte[] Bytes { get { return m_bytes.ToArray(); } }

    public static byte[] Refresh(int count) { return new Packet('*').U32(count).Bytes; }

    /// <summary>A '+' packet; positions and scales in 1/10000, rotations in tenths of a degree.</summary>
    public static byte[] Add(int id, char type, int px = 0, int py = 0, int pz = 0, int sx = 10000, int sy = 10000,
        int sz = 10000, int rx = 0, int ry = 0, int rz = 0, int r = 0, int g = 0, int b = 0, int k = 40, int alpha = 80,
        int qtX = 0, int qtY = 0, int typePixel = 0, int options = 0, int indInit = 0, int presence = 0, string name = "")
    {
        byte[] text = new byte[30];
        Encoding.ASCII.GetBytes(name, 0, name.Length, text, 0);
        return new Packet('+').U32(1).U32(id).U8(type).U32(sx).U32(sy).U32(sz).U32(px).U32(py).U32(pz)
            .U16(rz).U16(rx).U16(ry).U8(r).U8(g).U8(b).U8(k).U8(alpha).U16(qtX).U16(qtY).U16(typePixel)
            .U16(options).U16(indInit).U16(0).U16(0).U16(presence).Raw(text).Bytes;
    }

    public static byte[] Simple(int id, int opening, int r, int g, int b)
    {
        return new Packet('1').U16(id).U16(opening).U8(r).U8(g).U8(b).Bytes;
    }

    public static byte[] Complex(int id, int opening = 0, int r = 0, int g = 0, int b = 0, int pan = 0, int tilt = 0,
        int gobo = 0, int goboRotate = 0, int prism = 0, int wash = 0)
    {
        return new Packet('2').U16(id).U16(opening).U8(r).U8(g).U8(b).U8(0).U8(0).U8(0).U16(pan).U16(tilt)
            .U16(gobo).U16(goboRotate).U8(prism).U16(0).U8(wash).Bytes;
    }

    public static byte[] Matrix(int id, int block, int dimmer, byte[] rgb, int pan = 0, int tilt = 0)
    {
        return new Packet('3').U16(id).U16(pan).U16(tilt).U8(dimmer).U16(0).U16(block).Raw(rgb).Bytes;
    }

    public static byte[] Mapping(int id, params int[] xy)
    {
        Packet p = new Packet('!').U32(id).U16(0);
        foreach (int v in xy)
            p.U16(v);
        return p.U16(9999).U16(9999).Bytes;
    }
}
