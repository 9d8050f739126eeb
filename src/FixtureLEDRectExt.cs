/*
 * Drives a multi-beam LED fixture model from the base class's channel values. The constructor
 * finds the cylinder renderer, a wash light and five spot lights with their volumetric beams by
 * child path, and then pushes an all-black color. The cylinder material's color is the stored RGB:
 * each color hook rewrites one channel there, then UpdateColors splits that color between spots
 * and wash and picks which spots are lit. Gobo rotation is applied as a delta against
 * lastGoboRotate, so every change must pass through UpdateGoboRotateAngle in order.
 */
using UnityEngine;
using System.Collections.Generic;
using VLB;

public class FixtureLEDRectExt : ObjectComplex
{
  float lastPrismaRotate=0.0f;
  float lastGoboRotate=0.0f;
  /// <summary>
  /// gobos, light and vls are parallel lists: index 0 is Prisma1/Spot and 1 to 4 are Prisma4/Spot1
  /// to Spot4, and UpdateColors switches entries by these fixed indices.
  /// </summary>
  List<Transform> gobos = new List<Transform>();
  List<Light> light = new List<Light>();
  List<VolumetricLightBeam> vls = new List<VolumetricLightBeam>();
  Light washLight;
  MeshRenderer cylColor;
  VisualizerGlobals visGlobals;

  public FixtureLEDRectExt(GameObject prefab, VisualizerGlobals vg, byte distance, byte intensity)
  {
    visGlobals=vg;
    cylColor=prefab.GetComponentInChildren<Transform>().Find("CylinderColor").GetComponent<MeshRenderer>();
    cylColor.materials=vg.emiterMaterialArray;
    gobos.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma1/Spot").GetComponent<Transform>());
    gobos.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot1").GetComponent<Transform>());
    gobos.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot2").GetComponent<Transform>());
    gobos.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot3").GetComponent<Transform>());
    gobos.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot4").GetComponent<Transform>());
    washLight=prefab.GetComponentInChildren<Transform>().Find("Wash").GetComponent<Light>();
    vg.StandarizeSpot(washLight, distance, intensity);
    light.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma1/Spot").GetComponent<Light>());
    light.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot1").GetComponent<Light>());
    light.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot2").GetComponent<Light>());
    light.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot3").GetComponent<Light>());
    light.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot4").GetComponent<Light>());
    vls.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma1/Spot").GetComponent<Light>().GetComponentInChildren<VolumetricLightBeam>());
    vls.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot1").GetComponent<Light>().GetComponentInChildren<VolumetricLightBeam>());
    vls.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot2").GetComponent<Light>().GetComponentInChildren<VolumetricLightBeam>());
    vls.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot3").GetComponent<Light>().GetComponentInChildren<VolumetricLightBeam>());
    vls.Add(prefab.GetComponentInChildren<Transform>().Find("Prisma4/Spot4").GetComponent<Light>().GetComponentInChildren<VolumetricLightBeam>());

    int i=0;
    foreach (Light l in light)
    {
      // Only the first spot, Prisma1/Spot, gets false for the extra flag; the four Prisma4 spots
      // get true.
      vg.StandarizeSpot(l, distance, intensity, i>0);
      i++;
    }
    // Zeroing the channels and running all three hooks writes black into the material and every
    // light, so the fixture starts dark whatever color the shared material array carried.
    color1r=0;
    color1g=0;
    color1b=0;
    UpdateColor1r();
    UpdateColor1g();
    UpdateColor1b();
  }

  public override void UpdateColor1r()
  {
    // Only one channel changes; the other two keep their values from the material, which holds the
    // combined color between calls.
    Color color = cylColor.material.color;
    color.r = color1r / 255.0f;
    cylColor.material.color = color;
    UpdateColors();
  }
  public override void UpdateColor1g()
  {
    Color color = cylColor.material.color;
    color.g = color1g / 255.0f;
    cylColor.material.color = color;
    UpdateColors();
  }
  public override void UpdateColor1b()
  {
    Color color = cylColor.material.color;
    color.b = color1b / 255.0f;
    cylColor.material.color = color;
    UpdateColors();
  }
  private void UpdateColors()
  {
    // More than one prism face lights the four Prisma4 spots and beams and turns off the single
    // Prisma1 spot; one face or fewer does the opposite.
    bool prisma = prismaFaceCount>1;
    light[0].enabled=!prisma;
    light[1].enabled=prisma;
    light[2].enabled=prisma;
    light[3].enabled=prisma;
    light[4].enabled=prisma;
    vls[0].enabled=!prisma;
    vls[1].enabled=prisma;
    vls[2].enabled=prisma;
    vls[3].enabled=prisma;
    vls[4].enabled=prisma;
    Color lightColor = cylColor.material.color;
    // The wash value splits the color between spots and wash, with factors summing to 1: wash 64
    // gives spots 191/255 (about 0.75) and the wash light 64/255 (about 0.25), and wash 0 leaves
    // the wash light black.
    int w = 255-wash;
    lightColor.r*=w/255.0f;
    lightColor.g*=w/255.0f;
    lightColor.b*=w/255.0f;
    Color washColor = cylColor.material.color;
    washColor.r*=wash/255.0f;
    washColor.g*=wash/255.0f;
    washColor.b*=wash/255.0f;
    foreach (Light l in light)
    {
      l.color=lightColor;
    }
    washLight.color=washColor;
  }
  public override void UpdateWash()
  {
    UpdateColors();
  }
  public override void UpdatePrismaRotateAngle()
  {
    lastPrismaRotate=prismaRotateAngle;
  }
  public override void UpdatePrismaFaceCount()
  {
    UpdateColors();
  }
  public override void UpdateGoboRotateAngle()
  {
    // Rotate takes a relative angle, so only the change is applied, negated: going from 0 to 30
    // rotates each gobo by -30 about Z, and storing 30 makes the next call relative to it.
    float diff = lastGoboRotate - goboRotateAngle;
    foreach (Transform goboTrn in gobos)
    {
      goboTrn.Rotate(0, 0, diff);
    }
    lastGoboRotate=goboRotateAngle;
  }
  public override void UpdateGoboId()
  {
    foreach (Light l in light)
    {
      // Every spot gets the same cookie; an id at or past the end of the cookie list clears it
      // instead of throwing.
      if (goboId<visGlobals.cookies.Count)
        l.cookie = visGlobals.cookies[goboId];
      else
        l.cookie = null;
    }
  }
  public override void UpdateOpeningAngle()
  {
    // The angle is in tenths of a degree, and the wash is always 10 degrees wider: 300 gives
    // 30-degree spots and a 40-degree wash.
    washLight.spotAngle=openingAngle/10.0f+10.0f;
    foreach (Light l in light)
    {
      l.spotAngle=openingAngle/10.0f;
    }
  }
}
