/*
 * Drives the example through its user lines with Rig.Do and checks the outcome on viewpoints,
 * navigation values, volumetric beams, the tour camera and the window controls. Settings tests run
 * two Rigs in sequence, the second with keepSave, so whatever the first wrote to the per-process
 * folder is read back at start. Camera lines count from one, so "camera 2" selects Viewpoints[1].
 */
using System;
using System.IO;
using UnityEngine;
using VLB;
using Xunit;

/// <summary>Fog, settings, viewpoints, navigation, the tour and the window buttons, through the user's lines.</summary>
public class ViewTests
{
    [Fact]
    public void FogSliderSetsEveryBeamAQuarterForPrisms()
    {
        using (Rig rig = new Rig())
        {
            rig.Send(Packet.Refresh(2), Packet.Add(1, 'C', name: "ext"));
            VolumetricLightBeam single = rig.Find("ext/Prisma1/Spot").GetComponent<VolumetricLightBeam>();
            // Without a save the slider and the beams start at the same fog, 0.2.
            Assert.Equal(0.2f, rig.Scene.FogSlider.value);
            Assert.Equal(0.2f, single.intensityGlobal, 3);
            rig.Do("fog 1.5", 1);
            Assert.Equal(1.5f, single.intensityGlobal, 3);
            // Prism beams get a quarter of the slider value: 1.5 / 4 = 0.375.
            Assert.Equal(0.375f, rig.Find("ext/Prisma4/Spot3").GetComponent<VolumetricLightBeam>().intensityGlobal, 3);
        }
    }

    [Fact]
    public void SettingsAreSavedOnExitAndRestoredAtTheNextStart()
    {
        float yaw;
        using (Rig rig = new Rig())
        {
            rig.Do("fog 1.5");
            rig.Do("speed 2");
            rig.Do("camera 2");
            rig.Do("drag left 40 0");
            yaw = rig.Scene.Viewpoints[1].Navigation.Yaw;
            Assert.Equal(164f, yaw, 2);
            rig.Do("exit", 1);
            Assert.False(Host.Running);
        }
        // keepSave stops the Rig from deleting the folder, so the settings written on exit are
        // loaded at start.
        using (Rig rig = new Rig(keepSave: true))
        {
            Assert.Equal(1.5f, rig.Scene.FogSlider.value);
            Assert.Equal("2.0s", rig.Scene.SpeedLabel.text);
            Assert.Equal(2f, rig.Scene.Tour.Speed);
            Assert.Same(rig.Scene.Viewpoints[1], rig.Scene.Selected);
            Assert.True(rig.Scene.Viewpoints[1].gameObject.activeSelf);
            Assert.False(rig.Scene.Viewpoints[0].gameObject.activeSelf);
            Assert.Equal(yaw, rig.Scene.Viewpoints[1].Navigation.Yaw, 2);
            rig.Send(Packet.Refresh(2), Packet.Add(1, 'P', name: "spot"));
            Assert.Equal(1.5f, rig.Find("spot/Spot").GetComponent<VolumetricLightBeam>().intensityGlobal, 3);
        }
    }

    [Fact]
    public void OldPoseOnlySaveIsConvertedAndOthersReset()
    {
        // This must be the same folder Rig uses, and keepSave below keeps the file from being
        // deleted.
        Directory.CreateDirectory(Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "visualizer-tests-" + Environment.ProcessId));
        // The save holds only LoopTime and a pose per camera, with no navigation values.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Save.json"),
            "{\"LoopTime\":3,\"Cameras\":[{\"Camera\":0,\"Type\":0,\"FirstSelected\":false," +
            "\"Position\":{\"x\":0,\"y\":0,\"z\":0},\"Angle\":{\"x\":0,\"y\":0,\"z\":0}},{\"Camera\":1,\"Type\":1,\"FirstSelected\":true," +
            "\"Position\":{\"x\":0,\"y\":2,\"z\":-10},\"Angle\":{\"x\":0,\"y\":0,\"z\":0}}]}");
        using (Rig rig = new Rig(keepSave: true))
        {
            CameraBehaviour old = rig.Scene.Viewpoints[1];
            Assert.Same(old, rig.Scene.Selected);
            // Camera 1 sits at (0, 2, -10) with zero angles. Its pivot is placed 20 units ahead
            // along its forward axis, at z = -10 + 20 = 10.
            Assert.Equal(20f, old.DefaultValues.Distance);
            Rig.Near(new Vector3(0, 2, 10), old.DefaultValues.Pivot);
            Rig.Near(new Vector3(0, 2, -10), old.transform.position);
            CameraNavigation other = rig.Scene.Viewpoints[2].Navigation;
            // Viewpoint 3, which was not selected in the save, falls back to yaw 180 and pitch 10.
            Assert.Equal(180f, other.Yaw);
            Assert.Equal(10f, other.Pitch);
            Assert.False(other.gameObject.activeSelf);

            rig.Do("camera 3");
            Assert.True(other.gameObject.activeSelf);
            Assert.False(old.gameObject.activeSelf);
            rig.Do("drag left 40 0");
            rig.Do("reset");
            Assert.Equal(180f, other.Yaw);
        }
    }

    [Fact]
    public void MouseOrbitsPansFliesAndZoomsTheSelectedViewpoint()
    {
        using (Rig rig = new Rig())
        {
            CameraNavigation nav = rig.Scene.Selected.Navigation;
            rig.Do("drag left 40 20");
            Assert.Equal(164f, nav.Yaw, 2);
            Assert.Equal(2f, nav.Pitch, 2);

            Vector3 pivot = nav.Pivot;
            rig.Do("drag right 10 0");
            // A right drag pans. The offset is 10 pixels times the view height at distance 20 for
            // a 60-degree vertical field (2 * 20 * tan 30) over the screen height in pixels, and
            // the distance stays 20.
            Rig.Near(pivot - nav.transform.right * (10 * 2 * 20 * Mathf.Tan(30 * Mathf.Deg2Rad) / Screen.height), nav.Pivot);
            Assert.Equal(20f, nav.Distance, 3);

            pivot = nav.Pivot;
            rig.Do("drag middle 0 -10");
            rig.Do("drag shift 0 -10");
            // The middle and shift drags are checked together: between them the pivot moves 2
            // units back along forward.
            Rig.Near(pivot - nav.transform.forward * 2, nav.Pivot);

            pivot = nav.Pivot;
            rig.Do("wheel 1");
            rig.Do("zoomin");
            // wheel 1 and zoomin together move the pivot 2 units forward, and zoomout takes one of
            // them back.
            Rig.Near(pivot + nav.transform.forward * 2, nav.Pivot);
            rig.Do("zoomout");
            Rig.Near(pivot + nav.transform.forward, nav.Pivot);
        }
    }

    [Fact]
    public void TourGoesFromAToBOverTheLoopTimeAndBackWithLoop()
    {
        using (Rig rig = new Rig())
        {
            rig.Do("camera 3");
            // Viewpoint 3 is turned by a 100-pixel drag before viewpoint 2 is selected as the
            // start point A.
            rig.Do("drag left 100 0");
            rig.Do("camera 2");
            rig.Do("speed 2");
            rig.Do("loop");
            Transform tour = rig.Scene.TourCamera.transform;
            Vector3 a = rig.Scene.Viewpoints[1].transform.position;
            Vector3 b = rig.Scene.Viewpoints[2].DefaultValues.Position;

            // After 100 frames, short of the 120 frames of the 2 s loop time, the tour camera must
            // still be away from B.
            rig.Do("tour", 100);
            Assert.True(tour.gameObject.activeSelf);
            Assert.False(rig.Scene.Viewpoints[1].gameObject.activeSelf);
            Assert.True(Vector3.Distance(b, tour.position) > 0.1f);
            // With loop on, the way back starts as soon as B is reached.
            rig.Frames(20);
            Rig.Near(b, tour.position, 0.1f);
            Assert.InRange(tour.eulerAngles.y, 139.5f, 140.5f);
            // With loop on, another 120-frame leg brings the camera back to A.
            rig.Frames(120);
            Rig.Near(a, tour.position, 0.1f);
            rig.Do("tour", 1);
            Assert.False(tour.gameObject.activeSelf);
            Assert.True(rig.Scene.Viewpoints[1].gameObject.activeSelf);
        }
    }

    [Fact]
    public void WindowButtonsToggleOptionsLeaveTopmostAndQuit()
    {
        using (Rig rig = new Rig())
        {
            rig.Do("options", 1);
            Assert.True(rig.Scene.OptionsPanel.activeSelf);
            rig.Do("options", 1);
            Assert.False(rig.Scene.OptionsPanel.activeSelf);

            // The ontop line writes to the console. Both writers are swapped for a StringWriter
            // and restored in finally, even if Do fails.
            TextWriter output = Console.Out, error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            Console.SetError(log);
            try
            {
                rig.Do("ontop", 1);
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            Assert.Contains("Windows", log.ToString());

            rig.Do("exit", 1);
            Assert.False(Host.Running);
        }
    }
}
