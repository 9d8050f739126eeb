using UnityEngine;

/// <summary>
/// Moving head: the head carries everything FixtureLEDRoundExt drives; pan turns the yoke about
/// its vertical axis and tilt turns the head about its horizontal one.
/// </summary>
public class FixtureMovingHead : FixtureLEDRoundExt
{
  Transform yoke;
  Transform head;

  public FixtureMovingHead(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity)
    : base(prefab.transform.Find("Yoke/Head").gameObject, vg, distance, intensity)
  {
    yoke=prefab.transform.Find("Yoke");
    head=prefab.transform.Find("Yoke/Head");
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

  /// <summary>
  /// The ring goes under the head at its origin, so it follows pan and tilt.
  /// </summary>
  public void AttachAccessoryRing(FixtureAccessoryMovingHeadRing ring)
  {
    ring.prefab.transform.SetParent(head, false);
    ring.prefab.transform.localPosition=Vector3.zero;
    ring.prefab.transform.localRotation=Quaternion.identity;
  }
}
