/*
 * Drives a single-spot LED fixture. The constructor finds the spot light and the cylinder renderer
 * by child path and starts both black. Each color hook replaces one channel of the light's color
 * and copies the result to the cylinder material, so the light holds the current RGB.
 */
using UnityEngine;
using VLB;

public class FixtureLEDRound : ObjectSimple
{
  Light light;
  MeshRenderer cylColor;

  VisualizerGlobals visGlobals;

  public FixtureLEDRound(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity)
  {
    visGlobals=vg;
    cylColor=prefab.GetComponentInChildren<Transform>().Find("CylinderColor").GetComponent<MeshRenderer>();
    cylColor.materials=vg.emiterMaterialArray;
    light=prefab.GetComponentInChildren<Transform>().Find("Spot").GetComponent<Light>();
    vg.StandarizeSpot(light, distance, intensity);

    light.color=new Color32(0, 0, 0, 255);
    cylColor.material.color=light.color;
  }

  public override void UpdateOpeningAngle()
  {
    // The value is in tenths of a degree: 250 gives a 25-degree cone.
    light.spotAngle=openingAngle/10.0f;
  }
  public override void UpdateColor1r()
  {
    // Starting from the light's current color keeps the other two channels set by earlier calls.
    Color color = light.color;
    color.r = color1r / 255.0f;
    light.color = color;
    cylColor.material.color = color;
  }
  public override void UpdateColor1g()
  {
    Color color = light.color;
    color.g = color1g / 255.0f;
    light.color = color;
    cylColor.material.color = color;
  }
  public override void UpdateColor1b()
  {
    Color color = light.color;
    color.b = color1b / 255.0f;
    light.color = color;
    cylColor.material.color = color;
  }
}
