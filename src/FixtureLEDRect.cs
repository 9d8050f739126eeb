using UnityEngine;

/// <summary>
/// The same single-spot fixture as FixtureLEDRound, on the rectangular prefab.
/// </summary>
public class FixtureLEDRect : FixtureLEDRound
{
  public FixtureLEDRect(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity)
    : base(prefab, vg, distance, intensity)
  {
  }
}
