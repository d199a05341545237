/*
 * Plain data for one preset. PresetCatalog fills every instance when it builds its fixed lists.
 * TunerState and PresetDropdown only read the values back.
 */
namespace MoreUpscalingSettings.Presets;

/// <summary>
/// One named setup for an upscaling technology. <see cref="PluginLevel"/> is
/// the technology's own quality level (DLSS's quality level, FSR 3's quality
/// level), and <see cref="GameUpscale"/> is the game's setting the preset
/// stands in for.
/// </summary>
internal sealed class UpscalePreset
{
    public string Key { get; set; }
    public string Label { get; set; }

    public int PluginLevel { get; set; }

    /// <summary>
    /// These default to a factor of 1 and 100 percent. The DLSS presets set neither, so they keep
    /// full scale and zero sharpness.
    /// </summary>
    public float ScaleFactor { get; set; } = 1f;

    public int ScalePercent { get; set; } = 100;

    public int Sharpness { get; set; }

    /// <summary>The game's Upscaling setting this preset stands in for.</summary>
    public GameUpscaling GameUpscale { get; set; }

    /// <summary>One of Main Menu's Upscaling choices, as opposed to an entry only this plugin has.</summary>
    public bool IsGamePreset { get; set; }
}
