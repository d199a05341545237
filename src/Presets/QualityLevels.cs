/*
 * Enums for the game's four quality steps and the DLSS and FSR3 plugins' levels; member order
 * fixes their numbers, so moving or inserting members shifts every later value.
 */
namespace MoreUpscalingSettings.Presets;

/// <summary>
/// The game's own four-way quality setting.
/// </summary>
internal enum GameUpscaling
{
    Quality,
    Balanced,
    Performance,
    UltraPerformance,
}

/// <summary>
/// The DLSS plugin's quality levels, in the plugin's order.
/// </summary>
internal enum DlssLevel
{
    Dlaa,
    Quality,
    Balanced,
    Performance,
    UltraPerformance,
}

/// <summary>
/// The FSR3 plugin's quality levels, in the plugin's order.
/// </summary>
internal enum Fsr3Level
{
    Off,
    NativeAA,
    UltraQuality,
    Quality,
    Balanced,
    Performance,
    UltraPerformance,
}
