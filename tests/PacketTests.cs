/*
 * Drives the receiver end to end. Each test builds a Rig, pushes hand-built datagrams through real
 * UDP, and then inspects the built object tree, the status line and the mesh filters. Packet
 * builds the datagrams, and Lkm3 and MeshPackets add a small mesh blob with the start, chunk and
 * end packets that carry it. Rig.Send handles everything it queued in a single frame, while
 * Rig.Queue leaves the frames to the test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Reception, refresh, plain objects and custom meshes, sent as the console sends them.</summary>
public class PacketTests
{
    /// <summary>
    /// Child names in sibling order, so assertions check both which objects were built and the
    /// order in which they were added.
    /// </summary>
    static string[] Names(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();
    }

    [Fact]
    public void ShortPacketIsCountedAsErrorAndSkipped()
    {
        using (Rig rig = new Rig())
        {
            byte[] cube = Packet.Add(1, 'U', name: "ok");
            // The refresh announces 3 datagrams and exactly 3 go out. The middle one is the add
            // cut to 40 of its 91 bytes, so it is counted as an error and skipped, while the full
            // copy still builds "ok".
            rig.Send(Packet.Refresh(3), cube.Take(40).ToArray(), cube);
            Assert.Equal("pacotes 3 | fila 0 | descartados 0 | erros 1", rig.Scene.GameManager.StatusText);
            Assert.Equal(new[] { "ok" }, Names(rig.Root));
        }
    }

    [Fact]
    public void QueueDropsOldestAndFramesTakeAtMostTheCap()
    {
        using (Rig rig = new Rig())
        {
            // With a queue cap of 3, the fourth packet pushes out the oldest, c1, on arrival. The
            // per-frame cap of 2 then leaves c4 waiting for the second frame.
            rig.Scene.UDPReceive.maxQueuedPackets = 3;
            rig.Scene.GameManager.maxPacketsPerFrame = 2;
            rig.Queue(Packet.Add(1, 'U', name: "c1"), Packet.Add(2, 'U', name: "c2"), Packet.Add(3, 'U', name: "c3"),
                Packet.Add(4, 'U', name: "c4"));
            Assert.Equal(1, rig.Scene.UDPReceive.packetsDropped);
            rig.Frames(1);
            Assert.Equal(new[] { "c2", "c3" }, Names(rig.Root));
            Assert.Contains("fila 1 | descartados 1", rig.Scene.GameManager.StatusText);
            rig.Frames(1);
            Assert.Equal(new[] { "c2", "c3", "c4" }, Names(rig.Root));
        }
    }

    [Fact]
    public void RefreshClearsTheRigAndReportsMissingPackets()
    {
        using (Rig rig = new Rig())
        {
            // The group is still open when the refresh comes.
            rig.Send(Packet.Refresh(5), Packet.Add(1, 'U', name: "old"), Packet.Add(2, 'P', name: "spot"),
                Packet.Add(3, 'D'), Packet.Add(4, 'U', name: "inside"));
            Assert.Single(rig.Scene.VisualizerGlobals.fogLights);
            // The announced count includes the refresh itself: 4 are announced but only 2 arrive,
            // so 2 are missing.
            rig.Send(Packet.Refresh(4), Packet.Add(1, 'U', name: "new"));
            rig.Frames(1);
            Assert.Equal(new[] { "new" }, Names(rig.Root));
            Assert.DoesNotContain(Host.Roots, go => go.name == "IxdeviaGroup");
            Assert.Empty(rig.Scene.VisualizerGlobals.fogLights);
            // One frame later nothing is reported yet. The shortfall shows up only after 61 more
            // frames, just over a second at Dt.
            Assert.DoesNotContain("refresh", rig.Scene.GameManager.StatusText);
            rig.Frames(61);
            Assert.EndsWith("refresh incompleto: faltaram 2", rig.Scene.GameManager.StatusText);
        }
    }

    [Fact]
    public void PlainObjectsTakePlaceScaleRotationColourNameAndGroup()
    {
        using (Rig rig = new Rig())
        {
            // Positions and scales are in 1/10000 and angles in tenths of a degree. So Red sits at
            // x 1, y 0.5, z 2 with scale (2, 1, 1) and turns 90 degrees about Y and then X; the x
            // reads back negated as -1.
            rig.Send(Packet.Refresh(6),
                Packet.Add(1, 'U', px: 10000, py: 5000, pz: 20000, sx: 20000, ry: 900, rx: 900, r: 255, name: "Red"),
                Packet.Add(2, 'D'),
                Packet.Add(3, 'S', px: 10000, name: "Ball"),
                Packet.Add(4, 'E', px: 0, py: 30000, name: "Group"),
                Packet.Add(5, 'X', qtX: 2),
                Packet.Add(6, 'Y', sy: 20000));

            Transform red = rig.Find("Red");
            Rig.Near(new Vector3(-1, 0.5f, 2), red.position);
            Rig.Near(new Vector3(2, 1, 1), red.localScale);
            // Y first, then X about the turned axes: the front ends up pointing up.
            Rig.Near(new Vector3(0, 1, 0), red.forward);
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            red.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            Assert.Equal(new Color(1, 0, 0, 1), block.GetColor("_Color"));

            // Ball is sent before Group yet ends up as its child, at Group's y of 30000, that is
            // 3, plus its own mirrored x of -1.
            Rig.Near(new Vector3(-1, 3, 0), rig.Find("Group/Ball").position);
            // Ball is missing here because it sits under Group, and the 'D' object adds no child
            // of its own.
            Assert.Equal(new[] { "Red", "Group", "HDs/2(Clone)", "Cylinder(Clone)" }, Names(rig.Root));
            // The engine's cylinder is 2 high, so the height is halved.
            Assert.Equal(1f, rig.Root.GetChild(3).localScale.y);
        }
    }

    /// <summary>A two-triangle .lkm3 mesh, one colour per triangle.</summary>
    static byte[] Lkm3(byte red)
    {
        // After the 'L' type byte, the raw "KM3" completes an LKM3 tag. Four vertices follow, and
        // the whole blob comes to 90 bytes.
        Packet p = new Packet('L').Raw(new[] { (byte)'K', (byte)'M', (byte)'3' }).U16(2).U16(2).U32(4).U32(2).U32(0);
        foreach (float f in new float[] { 0, 0, 0, 1, 1, 1 })
            p.F32(f);
        p.U16(2).U8(red).U8(0).U8(0).U8(0).U8(0).U8(255);
        foreach (int v in new[] { 0, 0, 0, 65535, 0, 0, 65535, 65535, 0, 0, 65535, 0 })
            p.U16(v);
        // Indices 0,1,2 and 0,2,3 make the two triangles, and the final bytes 0 and 1 give each
        // its own colour, which yields two submeshes.
        foreach (int v in new[] { 0, 1, 2, 0, 2, 3 })
            p.U16(v);
        return p.U8(0).U8(1).Bytes;
    }

    static byte[][] MeshPackets(int id, int transfer, byte[] blob, bool dropLast = false)
    {
        uint crc = FixtureMesh.Crc32(blob);
        Packet start = new Packet('#').U32(id).U32(transfer).U32(0).U32(0);
        foreach (float f in new float[] { 0, 0, 0, 1, 1, 1 })
            start.F32(f);
        start.U32(crc).U32(blob.Length).U16(2);
        // For the 90-byte Lkm3 blob each chunk carries 45 bytes; an odd length would give the
        // extra byte to the second chunk.
        int half = blob.Length / 2;
        byte[][] all =
        {
            start.Bytes,
            new Packet('$').U32(id).U32(transfer).U16(0).U16(half).Raw(blob.Take(half).ToArray()).Bytes,
            new Packet('$').U32(id).U32(transfer).U16(1).U16(blob.Length - half).Raw(blob.Skip(half).ToArray()).Bytes,
            new Packet('%').U32(id).U32(transfer).U32(crc).Bytes,
        };
        // dropLast removes chunk 1 but keeps the end packet, so the transfer closes with a gap.
        return dropLast ? new[] { all[0], all[1], all[3] } : all;
    }

    [Fact]
    public void CustomMeshIsBuiltCachedAndFailuresCounted()
    {
        using (Rig rig = new Rig())
        {
            byte[] blob = Lkm3(200);
            rig.Send(Packet.Refresh(2), Packet.Add(7, 'Z', name: "Truss"));
            MeshFilter filter = rig.Find("Truss").GetComponent<MeshFilter>();
            Assert.Equal("IxdeviaMeshPlaceholder", filter.sharedMesh.name);

            rig.Send(MeshPackets(7, 1, blob));
            Mesh mesh = filter.sharedMesh;
            Assert.Equal("IxdeviaMesh_" + FixtureMesh.Crc32(blob).ToString("X8"), mesh.name);
            Assert.Equal(4, mesh.vertexCount);
            Assert.Equal(2, mesh.subMeshCount);
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            filter.GetComponent<MeshRenderer>().GetPropertyBlock(block, 0);
            Assert.Equal((Color)new Color32(200, 0, 0, 255), block.GetColor("_Color"));

            // After a refresh the same crc is served from the cache as soon as the transfer starts.
            rig.Send(Packet.Refresh(2), Packet.Add(7, 'Z', name: "Truss"));
            rig.Frames(1);
            // Only the start packet of transfer 2 is sent; the unchanged crc is enough to get the
            // very same Mesh object back.
            rig.Send(MeshPackets(7, 2, blob).Take(1).ToArray());
            Assert.Same(mesh, rig.Find("Truss").GetComponent<MeshFilter>().sharedMesh);

            // A transfer that lost a chunk keeps the placeholder and is counted.
            rig.Send(Packet.Add(8, 'Z', name: "Lost"));
            // A red of 100 gives a different blob and crc, so the mesh cannot come from the cache.
            rig.Send(MeshPackets(8, 3, Lkm3(100), dropLast: true));
            Assert.Equal("IxdeviaMeshPlaceholder", rig.Find("Lost").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Contains("malhas incompletas 1", rig.Scene.GameManager.StatusText);
        }
    }
}
