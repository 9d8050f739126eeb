/*
 * A shared scene registry. LoadObjects fills lookup tables from Resources: gobo textures,
 * primitive and fixture prefabs, numbered HD prefabs, and the main cameras. StandarizeSpot sets up
 * a light and registers it for fog. FogLevel clamps a global fog factor and pushes it into the
 * VolumetricLightBeam of every registered light through SetFog, which derives beam intensity from
 * light intensity. Awake seeds the fog from the saved settings before any light is registered, so
 * the value is only stored then, and each light picks it up when StandarizeSpot calls SetFog.
 */
using System.Collections.Generic;
using UnityEngine;
using VLB;

public class VisualizerGlobals : MonoBehaviour
{
    /// <summary>
    /// After LoadObjects, index i holds texture Gobos/(i+1), so gobo 1 is at index 0 and gobo 128
    /// at index 127.
    /// </summary>
    public List<Texture> cookies = new List<Texture>();
    public Dictionary<ObjectsPrimitive, GameObject> objPrimitive = new Dictionary<ObjectsPrimitive, GameObject>();
    public Dictionary<ObjectsFixture, GameObject> objFixtures = new Dictionary<ObjectsFixture, GameObject>();
    /// <summary>
    /// Once LoadObjects has run, index i holds prefab HDs/(i+1).
    /// </summary>
    public List<GameObject> objHD = new List<GameObject>();
    public List<Camera> mainCameras = new List<Camera>();
    public Material[] emiterMaterialArray = new Material[1];
    /// <summary>
    /// Holds the lights added by StandarizeSpot; FogLevel re-applies fog to each one.
    /// </summary>
    public List<Light> fogLights = new List<Light>();

    /// <summary>
    /// Stays within 0 to 2 because it is only written through the FogLevel setter.
    /// </summary>
    float _fogLevel;
    public void Awake()
    {
        // Without a save the fog starts at 0.2, as VisualizerUIController starts its slider.
        IxdeviaSave data = SingletonBehaviour<SaveController>.Instance.LoadValues();
        if(data == null)
        {
            FogLevel = 0.2f;
        }
        else
        {
            FogLevel = data.FogLevel;
        }
    }

    public float FogLevel
    {
        // This property is write-only. It clamps to the 0 to 2 range (3 becomes 2, -1 becomes 0)
        // and then updates every registered light at once.
        set
        {
            if(value < 0)
            {
                _fogLevel = 0;
            }
            else if(value > 2)
            {
                _fogLevel = 2;
            }
            else
            {
                _fogLevel = value;
            }
            foreach(Light l in fogLights)
            {
                SetFog(l);
            }
        }
    }

    void SetFog(Light l)
    {
        VolumetricLightBeam vl = l.GetComponentInChildren<VolumetricLightBeam>();
        if(vl != null)
        {
            // Beam intensity is the light intensity over 8, times the fog level: a light of 10
            // with fog 0.2 gives 0.25, and a prism beam is cut to a quarter of that, 0.0625.
            // Lights without a VolumetricLightBeam child are left untouched.
            vl.intensityGlobal = (l.intensity / 8) * _fogLevel;
            if(vl.ixdeviaIsPrism)
            {
                vl.intensityGlobal = vl.intensityGlobal / 4;
            }
        }
    }

    public void LoadObjects()
    {
        // Resources.Load returns null for a missing asset, so a missing path leaves a null entry
        // here instead of failing.
        emiterMaterialArray[0] = Resources.Load("MaterialColors", typeof(Material)) as Material;

        // Only cookies is cleared, so objHD and mainCameras grow on each call. The dictionaries
        // use Add, which throws on an existing key, so a second call throws at the first
        // objPrimitive.Add.
        cookies.Clear();
        for (int i = 1; i <= 128; i++)
        {
            Texture c = Resources.Load("Gobos/" + i, typeof(Texture)) as Texture;

            cookies.Add(c);
        }

        objPrimitive.Add(ObjectsPrimitive.Cube, Resources.Load("Primitives/Cube", typeof(GameObject)) as GameObject);
        objPrimitive.Add(ObjectsPrimitive.Cylinder, Resources.Load("Primitives/Cylinder", typeof(GameObject)) as GameObject);
        objPrimitive.Add(ObjectsPrimitive.Cone, Resources.Load("Primitives/Cone", typeof(GameObject)) as GameObject);
        objPrimitive.Add(ObjectsPrimitive.Sphere, Resources.Load("Primitives/Sphere", typeof(GameObject)) as GameObject);
        objPrimitive.Add(ObjectsPrimitive.Pyramid, Resources.Load("Primitives/Pyramid", typeof(GameObject)) as GameObject);

        objFixtures.Add(ObjectsFixture.Movinghead1, Resources.Load("Fixtures/Moving", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Scan1, Resources.Load("Fixtures/Scan", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.LEDRound1, Resources.Load("Fixtures/LEDRound", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.LEDRect1, Resources.Load("Fixtures/LEDRect", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Panel1, Resources.Load("Fixtures/Panel", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.PanelZ1, Resources.Load("Fixtures/PanelZ", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.MovingPanel1, Resources.Load("Fixtures/MovingPanel", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Fog1, Resources.Load("Fixtures/Fog", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Ribalta1, Resources.Load("Fixtures/Ribalta", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Brut1, Resources.Load("Fixtures/Brut", typeof(GameObject)) as GameObject);

        objFixtures.Add(ObjectsFixture.LEDRound2, Resources.Load("Fixtures/LEDRoundExt", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.LEDRect2, Resources.Load("Fixtures/LEDRectExt", typeof(GameObject)) as GameObject);
        
        
        objFixtures.Add(ObjectsFixture.MovingPanelRound1, Resources.Load("Fixtures/MovingPanelRound", typeof(GameObject)) as GameObject);
        objFixtures.Add(ObjectsFixture.Ring1, Resources.Load("Fixtures/Ring", typeof(GameObject)) as GameObject);

        objHD.Add(Resources.Load("HDs/1", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/2", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/3", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/4", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/5", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/6", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/7", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/8", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/9", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/10", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/11", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/12", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/13", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/14", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/15", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/16", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/17", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/18", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/19", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/20", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/21", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/22", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/23", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/24", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/25", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/26", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/27", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/28", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/29", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/30", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/31", typeof(GameObject)) as GameObject);
        objHD.Add(Resources.Load("HDs/32", typeof(GameObject)) as GameObject);

        // Collects the cameras tagged MainCamera that exist at the time of the call, in no defined
        // order.
        Camera[] cameras = FindObjectsByType<Camera>(FindObjectsSortMode.None);
        foreach (var cam in cameras)
        {
            if (cam.tag == "MainCamera")
            {
                mainCameras.Add(cam);
            }
        }
    }

    public void StandarizeSpot(Light l, byte distance, byte intensity, bool isPrism = false)
    {
        VolumetricLightBeam vl = l.GetComponentInChildren<VolumetricLightBeam>();

        // Intensity is the byte over 100, times 10: 100 gives 10, 50 gives 5, and 255 gives 25.5.
        l.intensity = 10 * (intensity / 100f);
        l.range = distance;
        l.renderMode = LightRenderMode.ForcePixel;
        if(vl != null)
        {
            vl.ixdeviaIsPrism = isPrism;

            // With intensity no longer taken from the light and changes tracked during play, the
            // intensityGlobal values that SetFog writes later are the ones the beam shows.
            vl.intensityFromLight = false;
            vl.intensityModeAdvanced = false;
            vl.trackChangesDuringPlaytime = true;
            vl.noiseEnabled = true;
            vl.noiseIntensity = 0.6f;
            // Beam fall-off starts at 5% of the range, so a distance of 40 starts it at 2.
            vl.fallOffStart = distance * 0.05f;
        }
        // Registering the light before SetFog means later FogLevel changes reach it too. Calling
        // this twice for one light registers it twice.
        fogLights.Add(l);
        SetFog(l);
    }
}
