using UnityEngine;

/// <summary>
/// Ring of qtPixels pixels from indInitPixels, on the prefab's own material. When symmetric the
/// data holds half the ring, and pixel k lights cell k and cell qtPixels-1-k.
/// </summary>
public class FixtureAccessoryMovingHeadRing : FixturePanel
{
  // Fica aqui para FixtureMovingHead.AttachAccessoryRing pendurar o anel na cabeca.
  public GameObject prefab;
  bool symmetric;

  public FixtureAccessoryMovingHeadRing(GameObject prefab, int qtPixels, int indInitPixels, bool symmetric)
    : base(prefab.transform, null, qtPixels, 1, true, indInitPixels, symmetric ? (qtPixels+1)/2 : qtPixels)
  {
    this.prefab=prefab;
    this.symmetric=symmetric;
  }

  protected override void ShowPixel(int k, Color32 color)
  {
    base.ShowPixel(k, color);
    if (symmetric)
      base.ShowPixel(qtX-1-k, color);
  }
}
