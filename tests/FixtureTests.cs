/*
 * Builds fixtures in a Rig by sending packets made with the Packet helpers, then checks the scene
 * objects they produce, found by name paths such as "round/Spot". Each test owns its Rig in a
 * using block. It first sends a refresh packet and one add packet per fixture, then sends control
 * packets. It then reads back light colors, spot angles, enabled flags, local angles and texture
 * cells. The expected numbers pin down how packet values are scaled onto the scene.
 */
using System.Linq;
using UnityEngine;
using VLB;
using Xunit;

/// <summary>The fixtures, created by '+' packets and driven by '1', '2', '3' and '!' packets.</summary>
public class FixtureTests
{
    /// <summary>
    /// Builds an opaque color from 0 to 255 channels, so expectations stay in byte units: Rgb(255,
    /// 51, 0) is (1, 0.2, 0, 1).
    /// </summary>
    static Color Rgb(int r, int g, int b)
    {
        return new Color32((byte)r, (byte)g, (byte)b, 255);
    }

    [Fact]
    public void SingleColourFixturesTakeColourAndOpeningAndBrutFades()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(4), Packet.Add(1, 'P', name: "round"), Packet.Add(2, 'T', name: "rect"),
                Packet.Add(3, 'B', qtX: 4, qtY: 2, name: "brut"));
            Light round = rig.Find("round/Spot").GetComponent<Light>();
            // Before any control packet the light is black but already has intensity 8.
            Rig.Near(Color.black, round.color);
            Assert.Equal(8f, round.intensity);

            // The second argument is checked as the opening in tenths of a degree: 300 gives a 30
            // degree spot and 450 gives 45.
            rig.Send(Packet.Simple(1, 300, 255, 51, 0), Packet.Simple(2, 450, 0, 0, 255), Packet.Simple(3, 0, 200, 0, 0));
            Rig.Near(Rgb(255, 51, 0), round.color);
            Assert.Equal(30f, round.spotAngle);
            Rig.Near(Rgb(255, 51, 0), rig.Find("round/CylinderColor").GetComponent<MeshRenderer>().material.color);
            Light rect = rig.Find("rect/Spot").GetComponent<Light>();
            Rig.Near(Rgb(0, 0, 255), rect.color);
            Assert.Equal(45f, rect.spotAngle);
            Rig.Near(Rgb(0, 0, 255), rig.Find("rect/CylinderColor").GetComponent<MeshRenderer>().material.color);

            Light brut = rig.Find("brut/Spot").GetComponent<Light>();
            MeshRenderer lamps = rig.Find("brut/CylinderColor").GetComponent<MeshRenderer>();
            // The add packet's qtX 4 and qtY 2 become the lamp texture's tiling.
            Assert.Equal(new Vector2(4, 2), lamps.material.mainTextureScale);
            Rig.Near(Rgb(200, 0, 0), brut.color);
            // Red dropping from 200 to 50 does not jump: the light is expected at 180 right after
            // the send, and the lamps at 160 after one more frame.
            rig.Send(Packet.Simple(3, 0, 50, 0, 0));
            Rig.Near(Rgb(180, 0, 0), brut.color);
            rig.Frames(1);
            Rig.Near(Rgb(160, 0, 0), lamps.material.color);
        }
    }

    [Fact]
    public void ComplexFixturesTurnAndShowPrismWashAndGobo()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(5), Packet.Add(1, 'M', name: "head"), Packet.Add(2, 'Q', qtX: 4, name: "ring"),
                Packet.Add(3, 'I', name: "scan"), Packet.Add(4, 'K', name: "rect"));
            // Pan and tilt are also in tenths of a degree: pan 900 turns the yoke to 90 and tilt
            // 450 tips the head to 45.
            rig.Send(Packet.Complex(1, opening: 200, r: 255, pan: 900, tilt: 450, gobo: 3, goboRotate: 30, prism: 3, wash: 51),
                Packet.Complex(3, pan: 300, tilt: 200), Packet.Complex(4, r: 255));

            Rig.Near(new Vector3(0, 90, 0), rig.Find("head/Yoke").localEulerAngles);
            Rig.Near(new Vector3(45, 0, 0), rig.Find("head/Yoke/Head").localEulerAngles);
            Transform single = rig.Find("head/Yoke/Head/Prisma1/Spot");
            Light prism = rig.Find("head/Yoke/Head/Prisma4/Spot2").GetComponent<Light>();
            // With prism 3, the single Prisma1 beam is off, both its light and its volumetric
            // beam, while the Prisma4 beam is on.
            Assert.False(single.GetComponent<Light>().enabled);
            Assert.False(single.GetComponent<VolumetricLightBeam>().enabled);
            Assert.True(prism.enabled);
            Rig.Near(Rgb(204, 0, 0), prism.color);
            Light wash = rig.Find("head/Yoke/Head/Wash").GetComponent<Light>();
            // Wash 51 is a fifth of 255, so the red of 255 becomes 51.
            Rig.Near(Rgb(51, 0, 0), wash.color);
            // Opening 200 makes the prism beams 20 degrees, while the wash stays at 30.
            Assert.Equal(20f, prism.spotAngle);
            Assert.Equal(30f, wash.spotAngle);
            Assert.Same(rig.Scene.VisualizerGlobals.cookies[3], prism.cookie);
            // goboRotate 30 shows as 330 degrees about z, that is -30, compared to 2 decimal
            // places.
            Assert.Equal(330f, single.localEulerAngles.z, 2);
            // The ring rides the head.
            Assert.Same(rig.Find("head/Yoke/Head"), rig.Find("head/Yoke/Head/ring").parent);

            // On the scanner, tilt 200 lands on the mirror's x as 20 and pan 300 on its y as 30.
            Rig.Near(new Vector3(20, 30, 0), rig.Find("scan/Mirror").localEulerAngles);
            Light rect = rig.Find("rect/Prisma1/Spot").GetComponent<Light>();
            Assert.True(rect.enabled);
            Rig.Near(Rgb(255, 0, 0), rect.color);
        }
    }

    static Color Cell(Transform screen, int x, int y)
    {
        // Flips y so that y 0 names the top row of cells, which is the texture's last row.
        Texture2D texture = (Texture2D)screen.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
        return texture.GetPixel(x, texture.height - 1 - y);
    }

    static byte[] Reds(params int[] reds)
    {
        // Packs one RGB triple per pixel with green and blue zero: Reds(10, 20) gives
        // 10,0,0,20,0,0.
        return reds.SelectMany(r => new[] { (byte)r, (byte)0, (byte)0 }).ToArray();
    }

    [Fact]
    public void PixelFixturesLightTheirCells()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(8), Packet.Add(1, 'N', qtX: 4, qtY: 2, typePixel: 1, name: "panel"),
                Packet.Add(2, 'R', qtX: 2, qtY: 1, typePixel: 1, indInit: 300, name: "ribalta"),
                Packet.Add(3, 'H', qtX: 1, qtY: 1, typePixel: 1, presence: 1, name: "moving"),
                Packet.Add(4, 'M', name: "head"), Packet.Add(5, 'Q', qtX: 4, typePixel: 1, name: "ring"),
                Packet.Add(6, 'L', qtX: 1, qtY: 1, typePixel: 1, presence: 1, name: "multi"),
                Packet.Add(7, 'L', sx: 5000, sy: 2500, qtX: 1, qtY: 1, presence: 6, name: "aux"));
            Transform panel = rig.Find("panel/Screen");
            Rig.Near(Color.black, Cell(panel, 0, 0));

            rig.Send(Packet.Matrix(1, 0, 255, Reds(10, 20, 30, 40, 50, 60, 70, 80)),
                Packet.Matrix(2, 1, 255, Reds(100, 110)), Packet.Matrix(3, 0, 255, Reds(0), pan: 900, tilt: 300),
                Packet.Matrix(5, 0, 255, Reds(90, 120)));
            // The 4 by 2 panel is filled row by row: cell (3,0) is the fourth red, 40, and cell
            // (2,1) is the seventh, 70.
            Rig.Near(Rgb(10, 0, 0), Cell(panel, 0, 0));
            Rig.Near(Rgb(40, 0, 0), Cell(panel, 3, 0));
            Rig.Near(Rgb(70, 0, 0), Cell(panel, 2, 1));
            Rig.Near(Rgb(110, 0, 0), Cell(rig.Find("ribalta/Screen"), 1, 0));

            Rig.Near(new Vector3(0, 90, 0), rig.Find("moving/Yoke").localEulerAngles);
            Rig.Near(new Vector3(30, 0, 0), rig.Find("moving/Yoke/Head").localEulerAngles);
            Rig.Near(new Vector3(0, 0, 90), rig.Find("moving/Yoke/Head/Screen").localEulerAngles);

            Transform ring = rig.Find("head/Yoke/Head/ring");
            // The ring has 4 cells but is sent two reds; the expected 90, 120, 120, 90 is that
            // pair mirrored.
            Assert.Equal(new[] { 90, 120, 120, 90 },
                Enumerable.Range(0, 4).Select(x => Mathf.RoundToInt(Cell(ring, x, 0).r * 255)).ToArray());

            Transform aux = rig.Find("multi/aux");
            // sx 5000 and sy 2500 become a local scale of 0.5 and 0.25, and the aux fixture is
            // found under multi.
            Rig.Near(new Vector3(0.5f, 0.25f, 1), aux.localScale);
            Assert.True(aux.Find("Sensor").gameObject.activeSelf);
            Rig.Near(new Vector3(0, 0, 90), rig.Find("multi/Screen").localEulerAngles);
        }
    }

    [Fact]
    public void DimmerScalesAllCellsAndPixelFalseShowsTheFirstPixel()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(3), Packet.Add(1, 'N', qtX: 2, qtY: 1, typePixel: 1, name: "panel"),
                Packet.Add(2, 'V', qtX: 2, qtY: 2, name: "wall"));
            rig.Send(Packet.Matrix(1, 0, 255, Reds(100, 200)), Packet.Matrix(2, 0, 255, Reds(90, 10, 10, 10)));
            // Dimmer 51 is a fifth of 255, so 100 and 200 become 20 and 40.
            rig.Send(Packet.Matrix(1, 0, 51, Reds(100, 200)));
            Transform panel = rig.Find("panel/Screen");
            Rig.Near(Rgb(20, 0, 0), Cell(panel, 0, 0));
            Rig.Near(Rgb(40, 0, 0), Cell(panel, 1, 0));
            // The wall was added without typePixel, so all four cells take the first pixel's 90.
            Transform wall = rig.Find("wall/Screen");
            for (int i = 0; i < 4; i++)
                Rig.Near(Rgb(90, 0, 0), Cell(wall, i % 2, i / 2));
        }
    }

    [Fact]
    public void MappingsMovePixelsAndAddUp()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(2), Packet.Add(1, 'N', qtX: 3, qtY: 2, typePixel: 1, name: "panel"));
            rig.Send(Packet.Matrix(1, 0, 255, Reds(10, 20, 30, 0, 0, 0)));
            Transform panel = rig.Find("panel/Screen");
            // Across both mapping packets the coordinates pair with the pixels in order: (2,1) for
            // the first, (7,7) outside the 3 by 2 grid for the second, and (0,1) for the third.
            rig.Send(Packet.Mapping(1, 2, 1, 7, 7));
            rig.Send(Packet.Mapping(1, 0, 1));
            Rig.Near(Rgb(10, 0, 0), Cell(panel, 2, 1));
            Rig.Near(Rgb(30, 0, 0), Cell(panel, 0, 1));
            // The pixel mapped outside the grid, and the cells no pixel is mapped to, stay dark.
            Rig.Near(Color.black, Cell(panel, 0, 0));
            Rig.Near(Color.black, Cell(panel, 1, 0));
            // A pixel mapped outside the grid does not count as a packet error.
            Assert.Equal(0, rig.Scene.GameManager.packetErrors);
        }
    }
}
