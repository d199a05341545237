/*
 * The game's upscaleTechnology integer is cast directly to this enum, so member order matters.
 */
namespace MoreUpscalingSettings.Presets;

/// <summary>
/// Which backend a tuner entry is for. The order is the one the game itself uses
/// (GraphicsOptionsCollection.upscaleTechnology).
/// </summary>
internal enum UpscaleTech
{
    Dlss,
    Fsr3,
    Fsr1,
}
