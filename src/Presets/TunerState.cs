/*
 * Keeps one TechState per technology, and routes every change through a small set of methods.
 * SelectPreset locks onto a catalog preset, SetScale and SetSharpness clamp slider values, and
 * Restore replays a saved state. CurrentPreset decides whether the values still name any preset.
 * TargetFor turns the state into what the upscaler receives, and GameUpscale gives the game
 * setting that stands in for it.
 */
using System;
using System.Collections.Generic;

namespace MoreUpscalingSettings.Presets;

/// <summary>
/// One technology's local state. BaseKey names the preset the sliders start
/// from; it is not cleared when they move off that preset, so the sliders
/// both lock back onto it and register as Custom while the values differ.
/// </summary>
internal sealed class TechState
{
    public string BaseKey { get; set; }

    public int ScalePercent { get; set; }

    public int Sharpness { get; set; }
}

/// <summary>
/// What the tuners show and collect, one state per technology. Each state
/// opens on the preset its technology has for the game's Quality setting.
/// </summary>
internal sealed class TunerState
{
    /// <summary>
    /// The constructor fills this for every UpscaleTech value, so indexing with a defined value
    /// never misses.
    /// </summary>
    private readonly Dictionary<UpscaleTech, TechState> _states = new();

    /// <summary>
    /// Turns render scale and sharpness into fractions: 67 percent becomes 0.67.
    /// </summary>
    private const float PercentDivisor = 100f;

    public TunerState()
    {
        foreach (var tech in (UpscaleTech[])Enum.GetValues(typeof(UpscaleTech)))
        {
            _states[tech] = new TechState();
            // For example, DLSS opens on "Quality", and FSR 3 on its "Quality" at 67 percent and
            // 50 sharpness.
            SelectPreset(tech, PresetCatalog.ForGameUpscale(tech, GameUpscaling.Quality).Key);
        }
    }

    public TechState Get(UpscaleTech tech) => _states[tech];

    /// <summary>Lock the sliders onto a preset, discarding any custom values.</summary>
    public void SelectPreset(UpscaleTech tech, string key)
    {
        var preset = PresetCatalog.Find(tech, key);
        // An unknown key, such as one typed into the settings file, leaves the state as it was.
        if (preset == null) return;

        var state = _states[tech];
        state.BaseKey = preset.Key;
        state.ScalePercent = preset.ScalePercent;
        state.Sharpness = preset.Sharpness;
    }

    /// <summary>
    /// Put a technology back where the settings file left it: the named
    /// preset, then whatever the sliders read at when that was saved.
    /// </summary>
    public void Restore(UpscaleTech tech, TechState saved)
    {
        SelectPreset(tech, saved.BaseKey);
        // FSR 1 stops here, so the zeros Read reports for its unbound numbers are never applied.
        // If the saved key is unknown, the numbers still land on the previous base.
        if (!PresetCatalog.HasTuning(tech)) return;

        SetScale(tech, saved.ScalePercent);
        SetSharpness(tech, saved.Sharpness);
    }

    public void SetScale(UpscaleTech tech, int scalePercent)
    {
        // Out-of-range values are pinned to the bounds: 20 becomes 33 and 150 becomes 100.
        _states[tech].ScalePercent = Clamp(scalePercent, PresetCatalog.MinScalePercent, PresetCatalog.MaxScalePercent);
    }

    public void SetSharpness(UpscaleTech tech, int sharpness)
    {
        _states[tech].Sharpness = Clamp(sharpness, PresetCatalog.MinSharpness, PresetCatalog.MaxSharpness);
    }

    /// <summary>
    /// Adopt the preset the game's own Upscaling setting names for this
    /// technology, discarding any custom values.
    /// </summary>
    public void Adopt(UpscaleTech tech, GameUpscaling gameUpscale)
    {
        SelectPreset(tech, PresetCatalog.ForGameUpscale(tech, gameUpscale).Key);
    }

    /// <returns>The preset the state is on, or null for a value of its own.</returns>
    public UpscalePreset CurrentPreset(UpscaleTech tech)
    {
        var state = _states[tech];
        var basePreset = BasePreset(tech);
        // The base preset wins over any other preset with the same values. FSR 1 is always on its
        // base, since it has no sliders.
        if (!PresetCatalog.HasTuning(tech) || Matches(basePreset, state)) return basePreset;

        // Another preset can match even though BaseKey is unchanged. For example, FSR 3 based on
        // Quality, with scale moved to 50, reads as Performance.
        return PresetCatalog.Match(tech, state.ScalePercent, state.Sharpness);
    }

    public bool IsCustom(UpscaleTech tech) => CurrentPreset(tech) == null;

    /// <summary>The game's Upscaling setting that stands in for this state.</summary>
    public GameUpscaling GameUpscale(UpscaleTech tech)
    {
        // A custom state keeps its base's mapping. For example, FSR 3 based on Balanced and slid
        // to 55 still reports Balanced.
        return (CurrentPreset(tech) ?? BasePreset(tech)).GameUpscale;
    }

    public UpscaleTarget TargetFor(UpscaleTech tech)
    {
        var state = _states[tech];
        // A custom state takes its level from the base preset.
        var preset = CurrentPreset(tech) ?? BasePreset(tech);
        var isCustom = IsCustom(tech);

        return new UpscaleTarget
        {
            Tech = tech,
            PluginLevel = preset.PluginLevel,
            ScaleFactor = isCustom ? PresetCatalog.FactorOf(state.ScalePercent) : preset.ScaleFactor,
            RenderScale = state.ScalePercent / PercentDivisor,
            Sharpness = state.Sharpness / PercentDivisor,
            IsSharpening = state.Sharpness > 0,
        };
    }

    private UpscalePreset BasePreset(UpscaleTech tech)
    {
        return PresetCatalog.Find(tech, _states[tech].BaseKey)
            ?? PresetCatalog.ForGameUpscale(tech, GameUpscaling.Quality);
    }

    private static bool Matches(UpscalePreset preset, TechState state)
    {
        return preset.ScalePercent == state.ScalePercent && preset.Sharpness == state.Sharpness;
    }

    private static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
}
