// Stand-in for the FSR 3 Unity plug-in's camera component: keeps the level, scale factor and sharpening
// that it is given.
using UnityEngine;

namespace TND.FSR;

public enum FSR3_Quality
{
    Off,
    NativeAA,
    UltraQuality,
    Quality,
    Balanced,
    Performance,
    UltraPerformance,
}

public class FSR3_URP : MonoBehaviour
{
    public FSR3_Quality FSRQuality { get; private set; }

    /// <summary>The factor the screen size is divided by, as last given to OnSetAdaptiveQuality.</summary>
    public float ScaleFactor { get; private set; } = 1f;

    public bool sharpening { get; set; }

    public float sharpness { get; set; }

    public void OnSetQuality(FSR3_Quality value) => FSRQuality = value;

    public void OnSetAdaptiveQuality(float scaleFactor) => ScaleFactor = scaleFactor;
}
