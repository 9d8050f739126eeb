using UnityEngine;

/// <summary>
/// Panel whose first pixel is indInitProtocinesis.
/// </summary>
public class FixturePanelZ : FixturePanel
{
  public FixturePanelZ(GameObject prefab, VisualizerGlobals vg, int qtX, int qtY, bool pixel, bool options,
    int indInitProtocinesis, bool ledwall)
    : base(prefab.transform.Find("Screen"), vg.emiterMaterialArray, qtX, qtY, pixel, indInitProtocinesis, qtX*qtY)
  {
  }
}
