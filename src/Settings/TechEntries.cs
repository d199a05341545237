/*
 * Wraps one technology's ConfigEntry values. Each property setter hooks the entry's SettingChanged
 * event as it is assigned, so a single Changed event reports every edit. Read builds a TechState,
 * reporting 0 for numbers never bound. Write stores a state back and skips numbers that were never
 * bound. Preset must be assigned before either call, since both use it.
 */
using System;
using BepInEx.Configuration;
using MoreUpscalingSettings.Presets;

namespace MoreUpscalingSettings.Settings;

/// <summary>
/// One technology's slice of the settings file: its preset choice and, where
/// the technology can be tuned, the last saved slider values. Each entry
/// fires Changed when it is edited.
/// </summary>
internal sealed class TechEntries
{
    private ConfigEntry<string> _preset;
    private ConfigEntry<int> _renderScale;
    private ConfigEntry<int> _sharpness;

    /// <param name="isPreset">
    /// True when the named preset itself was edited, false for one of this
    /// technology's numbers; the controller reads the difference when it
    /// puts the values back.
    /// </param>
    public event Action<bool> Changed;

    public ConfigEntry<string> Preset
    {
        set => _preset = Watch(value, isPreset: true);
    }

    public ConfigEntry<int> RenderScale
    {
        set => _renderScale = Watch(value, isPreset: false);
    }

    public ConfigEntry<int> Sharpness
    {
        set => _sharpness = Watch(value, isPreset: false);
    }

    /// <summary>
    /// Binds the unlocked-values pair, defaulted to where the technology's
    /// locked Quality preset sits, so a file with neither key still opens
    /// on a preset exactly as one that carries the keys does.
    /// </summary>
    public void BindTuning(ConfigFile file, string section, TechState defaults)
    {
        // The file accepts the same ranges TunerState clamps to.
        RenderScale = file.Bind(section, "RenderScale", defaults.ScalePercent,
            new ConfigDescription("Render resolution in percent of the screen.",
                new AcceptableValueRange<int>(PresetCatalog.MinScalePercent, PresetCatalog.MaxScalePercent)));
        Sharpness = file.Bind(section, "Sharpness", defaults.Sharpness,
            new ConfigDescription("Sharpening strength in percent.",
                new AcceptableValueRange<int>(PresetCatalog.MinSharpness, PresetCatalog.MaxSharpness)));
    }

    public TechState Read()
    {
        return new TechState
        {
            BaseKey = _preset.Value,
            // A technology without tuning binds neither number.
            ScalePercent = _renderScale?.Value ?? 0,
            Sharpness = _sharpness?.Value ?? 0,
        };
    }

    public void Write(TechState state)
    {
        _preset.Value = state.BaseKey;

        // BindTuning always binds both numbers together, so checking one covers both.
        if (_renderScale == null) return;

        _renderScale.Value = state.ScalePercent;
        _sharpness.Value = state.Sharpness;
    }

    private ConfigEntry<T> Watch<T>(ConfigEntry<T> entry, bool isPreset)
    {
        // This fires for every Value set, Write's own included. TunerConfig filters those out with
        // its saving flag.
        entry.SettingChanged += (_, _) => Changed?.Invoke(isPreset);
        return entry;
    }
}
