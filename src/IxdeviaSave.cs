/*
 * Settings record for loop time, cameras and fog level, which defaults to 0.2.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class IxdeviaSave
{
    public float LoopTime;
    public List<CameraModel> Cameras;
    public float FogLevel = 0.2f;
}
