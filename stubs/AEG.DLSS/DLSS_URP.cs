// Stand-in for the DLSS Unity plug-in's camera component: keeps the quality level that it is given.
using UnityEngine;

namespace AEG.DLSS;

public enum DLSS_Quality
{
    DLAA,
    Quality,
    Balanced,
    Performance,
    UltraPerformance,
}

public class DLSS_URP : MonoBehaviour
{
    public DLSS_Quality DLSSQuality { get; private set; }

    public void OnSetQuality(DLSS_Quality value) => DLSSQuality = value;
}
