// Stand-in for the game's graphics options and the manager that sets up its upscaler: plain holders, and
// the game's own upscaling routine, which sets the level that the game's Upscaling setting names.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AEG.DLSS;
using TND.FSR;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace HoldfastGame;

public class GameOptionsCollectionManager
{
    public static GameOptionsCollectionManager Instance { get; internal set; }

    public GameOptionsCollection GameOptions { get; internal set; }
}

public class GameOptionsCollection
{
    public GraphicsOptionsCollection GraphicsOptions { get; internal set; }
}

public class GraphicsOptionsCollection
{
    /// <summary>0 DLSS, 1 FSR 3, 2 FSR 1.</summary>
    public int upscaleTechnology;

    /// <summary>0 Quality, 1 Balanced, 2 Performance, 3 Ultra Performance.</summary>
    public int upscale;

    public bool UpscalingEnabled;

    internal GraphicsOptionsCollection Copy() => (GraphicsOptionsCollection)MemberwiseClone();
}

public class GraphicsOptionsManager : MonoBehaviour
{
    private static readonly float[] Fsr1RenderScales = [0.77f, 0.67f, 0.59f, 0.5f];

    public static GraphicsOptionsManager Instance { get; internal set; }

    public DLSS_URP CameraDLSS { get; internal set; }

    public FSR3_URP CameraFSR { get; internal set; }

    public UniversalRenderPipelineAsset CameraRenderAsset { get; internal set; }

    /// <summary>Enables the active technology's component, disables the others, then sets the game's level.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator<float> SetUpscalingProperties(bool state)
    {
        var graphics = GameOptionsCollectionManager.Instance.GameOptions.GraphicsOptions;
        var tech = state ? graphics.upscaleTechnology : -1;
        CameraDLSS.enabled = tech == 0;
        CameraFSR.enabled = tech == 1;
        CameraRenderAsset.upscalingFilter = tech == 2 ? UpscalingFilterSelection.FSR : UpscalingFilterSelection.Auto;
        yield return 0f;

        if (tech == 0) CameraDLSS.OnSetQuality(DLSS_Quality.Quality + graphics.upscale);
        else if (tech == 1) CameraFSR.OnSetQuality(FSR3_Quality.Quality + graphics.upscale);
        CameraRenderAsset.renderScale = tech == 2 ? Fsr1RenderScales[graphics.upscale] : 1f;
        yield return 0f;
    }
}
