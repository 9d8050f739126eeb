using UnityEngine;

/// <summary>
/// Panel on a yoke: pan turns the yoke, tilt turns the head that holds the screen. The screen is
/// turned 90° when the panel is not horizontal.
/// </summary>
public class FixtureMovingPanel : FixturePanel
{
  Transform yoke;
  Transform head;

  public FixtureMovingPanel(GameObject prefab, VisualizerGlobals vg, int qtX, int qtY, bool pixel, bool options,
    int indInitProtocinesis, byte indInitDMX, byte order, bool horizontal)
    : base(prefab.transform.Find("Yoke/Head/Screen"), vg.emiterMaterialArray, qtX, qtY, pixel, indInitProtocinesis, qtX*qtY)
  {
    yoke=prefab.transform.Find("Yoke");
    head=prefab.transform.Find("Yoke/Head");
    if (!horizontal)
      screen.Rotate(0, 0, 90);
  }

  // Angles arrive in tenths of a degree and are set, not added to the last one.
  public override void UpdatePanAngle()
  {
    yoke.localEulerAngles=new Vector3(0, panAngle/10.0f, 0);
  }
  public override void UpdateTiltAngle()
  {
    head.localEulerAngles=new Vector3(tiltAngle/10.0f, 0, 0);
  }
}
