using UnityEngine;

/// <summary>
/// Panel from indInitProtocinesis; vertical turns its screen 90° about its normal. A multiled can
/// carry one auxiliary panel (AttachAccessory).
/// </summary>
public class FixtureMultiLED : FixturePanel
{
  GameObject prefab;

  public FixtureMultiLED(GameObject prefab, FixtureMultiLED host, VisualizerGlobals vg, int qtX, int qtY, bool pixel,
    bool options, bool vertical, int indInitProtocinesis, byte indInitDMX, byte order)
    : base(prefab.transform.Find("Screen"), vg.emiterMaterialArray, qtX, qtY, pixel, indInitProtocinesis, qtX*qtY)
  {
    this.prefab=prefab;
    if (vertical)
      screen.Rotate(0, 0, 90);
  }

  /// <summary>
  /// The auxiliary panel goes under this one at its origin, scaled by sx, sy (1/10000 units); its
  /// presence sensor shows only when it has one.
  /// </summary>
  public void AttachAccessory(GameObject accessory, bool sensor, int sx, int sy)
  {
    accessory.transform.SetParent(prefab.transform, false);
    accessory.transform.localPosition=Vector3.zero;
    accessory.transform.localRotation=Quaternion.identity;
    accessory.transform.localScale=new Vector3(sx/10000.0f, sy/10000.0f, 1.0f);
    accessory.transform.Find("Sensor").gameObject.SetActive(sensor);
  }
}
