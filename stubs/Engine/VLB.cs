// Stand-in for the "Volumetric Light Beam" asset (VLB): the fields the scripts set; no beam is drawn.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
        public float intensityGlobal = 1f;
        public bool ixdeviaIsPrism;
        public bool intensityFromLight = true;
        public bool intensityModeAdvanced;
        public bool trackChangesDuringPlaytime;
        public bool noiseEnabled;
        public float noiseIntensity;
        public float fallOffStart;
    }
}
