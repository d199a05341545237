/*
 * Holds three fixed preset lists, one per technology, and looks presets up by key, by the game's
 * Upscaling setting, or by slider values. Scale is kept in two forms: a factor that divides the
 * screen size, and a whole percentage, linked by PercentOf and FactorOf around 100. FSR 3 presets
 * are written as factors and derive their percent; FSR 1 presets are written as percents and
 * derive their factor. Find and Match return null when nothing fits, while ForGameUpscale always
 * falls back to a game preset.
 */
using System;
using System.Collections.Generic;

namespace MoreUpscalingSettings.Presets;

/// <summary>
/// The presets this mod offers. Whichever of them the player has adopted is
/// what the upscaler runs; a value that fits none of them is a custom state
/// and carries itself on the sliders.
/// </summary>
internal static class PresetCatalog
{
    public const string CustomKey = "Custom";

    /// <summary>
    /// These bounds clamp the sliders in TunerState and limit the values the settings file accepts.
    /// 33 is where FSR 3 Ultra Performance lands: PercentOf(3) rounds 33.33 to 33.
    /// </summary>
    public const int MinScalePercent = 33;
    public const int MaxScalePercent = 100;
    public const int MinSharpness = 0;
    public const int MaxSharpness = 100;

    private const int Fsr3DefaultSharpness = 50;

    private const int Fsr1DefaultSharpness = 92;

    private const float FullScale = 100f;

    /// <summary>
    /// Every DLSS entry shares 100 percent and zero sharpness, so a value match cannot tell them
    /// apart. DLAA stands in for the game's Quality setting but is not one of its choices.
    /// </summary>
    private static readonly UpscalePreset[] DlssPresets =
    [
        Dlss("DLAA", "DLAA", DlssLevel.Dlaa, GameUpscaling.Quality, isGamePreset: false),
        Dlss("Quality", "Quality", DlssLevel.Quality, GameUpscaling.Quality, isGamePreset: true),
        Dlss("Balanced", "Balanced", DlssLevel.Balanced, GameUpscaling.Balanced, isGamePreset: true),
        Dlss("Performance", "Performance", DlssLevel.Performance, GameUpscaling.Performance, isGamePreset: true),
        Dlss("UltraPerformance", "Ultra Performance", DlssLevel.UltraPerformance, GameUpscaling.UltraPerformance, isGamePreset: true),
    ];

    /// <summary>
    /// Percents derived here: 1 gives 100, 1.2 gives 83, 1.5 gives 67, 1.7 gives 59, 2 gives 50 and
    /// 3 gives 33. All share sharpness 50.
    /// </summary>
    private static readonly UpscalePreset[] Fsr3Presets =
    [
        Fsr3("NativeAA", "Native AA", Fsr3Level.NativeAA, 1f, GameUpscaling.Quality),
        Fsr3("UltraQuality", "Ultra Quality", Fsr3Level.UltraQuality, 1.2f, GameUpscaling.Quality),
        Fsr3("Quality", "Quality", Fsr3Level.Quality, 1.5f, GameUpscaling.Quality),
        Fsr3("Balanced", "Balanced", Fsr3Level.Balanced, 1.7f, GameUpscaling.Balanced),
        Fsr3("Performance", "Performance", Fsr3Level.Performance, 2f, GameUpscaling.Performance),
        Fsr3("UltraPerformance", "Ultra Performance", Fsr3Level.UltraPerformance, 3f, GameUpscaling.UltraPerformance),
    ];

    /// <summary>
    /// The factor is derived from the percent. For example, 70 gives 100/70, about 1.43, while the
    /// percent itself stays exact.
    /// </summary>
    private static readonly UpscalePreset[] Fsr1Presets =
    [
        Fsr1("Quality", "Quality", 70, GameUpscaling.Quality),
        Fsr1("Balanced", "Balanced", 60, GameUpscaling.Balanced),
        Fsr1("Performance", "Performance", 50, GameUpscaling.Performance),
        Fsr1("UltraPerformance", "Ultra Performance", 40, GameUpscaling.UltraPerformance),
    ];

    /// <summary>
    /// Any technology other than DLSS and FSR 3 gets the FSR 1 list. The arrays returned are the
    /// shared static ones, which is why Find, ForGameUpscale and Match can cast them back to
    /// arrays.
    /// </summary>
    public static IReadOnlyList<UpscalePreset> For(UpscaleTech tech)
    {
        return tech switch { UpscaleTech.Dlss => DlssPresets, UpscaleTech.Fsr3 => Fsr3Presets, _ => Fsr1Presets };
    }

    /// <summary>
    /// Whether the technology's presets can be tuned on the sliders. FSR 1's
    /// cannot.
    /// </summary>
    public static bool HasTuning(UpscaleTech tech) => tech != UpscaleTech.Fsr1;

    /// <summary>
    /// Returns null for a key no preset carries, including a null key, since every preset has a
    /// non-null key.
    /// </summary>
    public static UpscalePreset Find(UpscaleTech tech, string key) =>
        Array.Find((UpscalePreset[])For(tech), p => p.Key == key);

    /// <summary>
    /// The preset that stands in for the game's own Upscaling setting on this
    /// technology; failing a match, the first of the game's own presets.
    /// </summary>
    public static UpscalePreset ForGameUpscale(UpscaleTech tech, GameUpscaling gameUpscale)
    {
        // For DLSS with Quality this returns "Quality", not DLAA, because DLAA is not a game
        // preset. With no match, the fallback is the first game preset in list order.
        var presets = (UpscalePreset[])For(tech);
        return Array.Find(presets, p => p.IsGamePreset && p.GameUpscale == gameUpscale)
            ?? Array.Find(presets, p => p.IsGamePreset);
    }

    public static UpscalePreset Match(UpscaleTech tech, int scalePercent, int sharpness)
    {
        // The first preset in list order wins a tie. For DLSS, 100 and 0 always finds DLAA.
        return Array.Find((UpscalePreset[])For(tech), p => p.ScalePercent == scalePercent && p.Sharpness == sharpness);
    }

    /// <summary>Where a settled scale factor lands as a percentage.</summary>
    public static int PercentOf(float scaleFactor) => (int)Math.Round(FullScale / scaleFactor);

    /// <summary>The factor a percentage stands for.</summary>
    public static float FactorOf(int scalePercent) => FullScale / scalePercent;

    /// <summary>
    /// A DLSS preset carries only its level and mapping. The scale and sharpness keep the class
    /// defaults.
    /// </summary>
    private static UpscalePreset Dlss(string key, string label, DlssLevel level,
        GameUpscaling gameUpscale, bool isGamePreset)
    {
        return new UpscalePreset
        {
            Key = key, Label = label, PluginLevel = (int)level,
            GameUpscale = gameUpscale, IsGamePreset = isGamePreset,
        };
    }

    private static UpscalePreset Fsr3(string key, string label, Fsr3Level level,
        float scaleFactor, GameUpscaling gameUpscale)
    {
        return new UpscalePreset
        {
            Key = key, Label = label, PluginLevel = (int)level,
            ScaleFactor = scaleFactor, ScalePercent = PercentOf(scaleFactor),
            Sharpness = Fsr3DefaultSharpness,
            GameUpscale = gameUpscale, IsGamePreset = level >= Fsr3Level.Quality,
        };
    }

    /// <summary>
    /// PluginLevel is never set here, so FSR 1 presets carry 0.
    /// </summary>
    private static UpscalePreset Fsr1(string key, string label, int scalePercent, GameUpscaling gameUpscale)
    {
        return new UpscalePreset
        {
            Key = key, Label = label, ScaleFactor = FactorOf(scalePercent), ScalePercent = scalePercent,
            Sharpness = Fsr1DefaultSharpness, GameUpscale = gameUpscale, IsGamePreset = true,
        };
    }
}
