// Stand-in for the Universal Render Pipeline's asset: the upscaling values that the camera renders with.
namespace UnityEngine.Rendering.Universal;

public enum UpscalingFilterSelection
{
    Auto,
    FSR,
}

public class UniversalRenderPipelineAsset : Object
{
    public float renderScale { get; set; } = 1f;

    public UpscalingFilterSelection upscalingFilter { get; set; }

    public bool fsrOverrideSharpness { get; set; }

    public float fsrSharpness { get; set; }
}
