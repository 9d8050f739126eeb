using UnityEngine;

/// <summary>
/// Blinder of qtX × qtY lamps: the colour face shows the lamps (its material tiled qtX × qtY
/// times) and one spot lights the scene. The colour shown is the current, fading one.
/// </summary>
public class FixtureBrut : ObjectSimpleFadeOut
{
  Light light;
  MeshRenderer cylColor;

  public FixtureBrut(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity, int qtX, int qtY)
  {
    cylColor=prefab.GetComponentInChildren<Transform>().Find("CylinderColor").GetComponent<MeshRenderer>();
    cylColor.materials=vg.emiterMaterialArray;
    cylColor.material.mainTextureScale=new Vector2(qtX, qtY);
    light=prefab.GetComponentInChildren<Transform>().Find("Spot").GetComponent<Light>();
    vg.StandarizeSpot(light, distance, intensity);

    // Starts black so the lamps are dark until a colour arrives.
    UpdateColors();
  }

  public override void UpdateColors()
  {
    Color color = new Color32(currentColor1r, currentColor1g, currentColor1b, 255);
    light.color = color;
    cylColor.material.color = color;
  }
  public override void UpdateOpeningAngle()
  {
    light.spotAngle=openingAngle/10.0f;
  }
}
