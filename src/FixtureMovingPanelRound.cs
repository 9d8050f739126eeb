using UnityEngine;

/// <summary>
/// The same moving panel, on the round prefab.
/// </summary>
public class FixtureMovingPanelRound : FixtureMovingPanel
{
  public FixtureMovingPanelRound(GameObject prefab, VisualizerGlobals vg, int qtX, int qtY, bool pixel, bool options,
    int indInitProtocinesis, byte indInitDMX, byte order, bool horizontal)
    : base(prefab, vg, qtX, qtY, pixel, options, indInitProtocinesis, indInitDMX, order, horizontal)
  {
  }
}
