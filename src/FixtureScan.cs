using UnityEngine;

/// <summary>
/// Scan: a fixed body whose mirror carries everything FixtureLEDRectExt drives; pan and tilt turn
/// the mirror.
/// </summary>
public class FixtureScan : FixtureLEDRectExt
{
  Transform mirror;

  public FixtureScan(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity)
    : base(prefab.transform.Find("Mirror").gameObject, vg, distance, intensity)
  {
    mirror=prefab.transform.Find("Mirror");
  }

  // Angles arrive in tenths of a degree and are set, not added to the last one.
  public override void UpdatePanAngle()
  {
    mirror.localEulerAngles=new Vector3(tiltAngle/10.0f, panAngle/10.0f, 0);
  }
  public override void UpdateTiltAngle()
  {
    UpdatePanAngle();
  }
}
