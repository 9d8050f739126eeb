using UnityEngine;

/// <summary>
/// Row of lights: a panel from indInitProtocinesis on the ribalta prefab. indInitDMX and order
/// are the fixture's DMX patch, not used here.
/// </summary>
public class FixtureRibalta : FixturePanel
{
  public FixtureRibalta(GameObject prefab, VisualizerGlobals vg, int qtX, int qtY, bool pixel, bool options,
    int indInitProtocinesis, byte indInitDMX, byte order)
    : base(prefab.transform.Find("Screen"), vg.emiterMaterialArray, qtX, qtY, pixel, indInitProtocinesis, qtX*qtY)
  {
  }
}
