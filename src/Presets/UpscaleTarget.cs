/*
 * Built only by TunerState.TargetFor. RenderScale and Sharpness are fractions from 0 to 1, while
 * ScaleFactor divides the screen size, from 1 up to about 3.03 at 33 percent.
 */
namespace MoreUpscalingSettings.Presets;

/// <summary>
/// What to hand the upscaler, whether a preset names it or the sliders carry
/// it as Custom.
/// </summary>
internal sealed class UpscaleTarget
{
    public UpscaleTech Tech { get; set; }

    /// <summary>
    /// This is the DlssLevel or Fsr3Level as an int, and 0 for FSR 1.
    /// </summary>
    public int PluginLevel { get; set; }

    public float ScaleFactor { get; set; }

    /// <summary>The render scale as a fraction of the screen.</summary>
    public float RenderScale { get; set; }

    public float Sharpness { get; set; }

    /// <summary>Whether any sharpening is applied.</summary>
    public bool IsSharpening { get; set; }
}
