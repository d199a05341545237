/*
 * Builds one TechEntries per technology, defaulted from a TunerState fresh from its constructor.
 * LoadInto then replays the file into the runtime state. Save writes one technology while a flag
 * is set, so the change events its own writes raise are swallowed. Edits arriving from elsewhere
 * are raised as EditedOutside, carrying the freshly read values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using MoreUpscalingSettings.Presets;

namespace MoreUpscalingSettings.Settings;

/// <summary>
/// The settings file, as a whole: one section per technology, each opening
/// on its technology's Quality preset.
/// </summary>
internal sealed class TunerConfig
{
    private readonly Dictionary<UpscaleTech, TechEntries> _entries = new();
    /// <summary>
    /// This is true only during Write. The finally block clears it even if a write throws.
    /// </summary>
    private bool _isSaving;

    /// <param name="isPreset">
    /// True when the named preset itself was edited, false for one of the
    /// numbers a custom state carries.
    /// </param>
    public event Action<UpscaleTech, TechState, bool> EditedOutside;

    public TunerConfig(ConfigFile file, TunerState defaults)
    {
        foreach (var tech in (UpscaleTech[])Enum.GetValues(typeof(UpscaleTech)))
        {
            // The defaults are each technology's Quality preset, so a key missing from the file is
            // bound with those values.
            _entries[tech] = Bind(file, tech, defaults.Get(tech));
        }
    }

    /// <summary>Read every technology's saved state into the fresh runtime one.</summary>
    public void LoadInto(TunerState state)
    {
        foreach (var entry in _entries) state.Restore(entry.Key, entry.Value.Read());
    }

    /// <summary>Record one technology. The running values are already there, so no reload.</summary>
    public void Save(TunerState state, UpscaleTech tech)
    {
        _isSaving = true;
        try { _entries[tech].Write(state.Get(tech)); }
        finally { _isSaving = false; }
    }

    private TechEntries Bind(ConfigFile file, UpscaleTech tech, TechState defaults)
    {
        var section = SectionName(tech);

        // The list, per technology: the presets that technology has,
        // named rather than quality-indexed.
        var keys = PresetCatalog.For(tech).Select(p => p.Key).ToArray();

        var entries = new TechEntries
        {
            Preset = file.Bind(section, "Preset", defaults.BaseKey,
                new ConfigDescription("The preset the settings start from.",
                    new AcceptableValueList<string>(keys))),
        };

        // FSR 1 has no sliders whose values need saving.
        if (PresetCatalog.HasTuning(tech)) entries.BindTuning(file, section, defaults);

        // The lambda captures this technology, so one handler per entry set knows which section
        // changed.
        entries.Changed += isPreset => OnEntryChanged(tech, isPreset);

        return entries;
    }

    private void OnEntryChanged(UpscaleTech tech, bool isPreset)
    {
        // A save this mod wrote is already running; only outside edits call back.
        if (!_isSaving) EditedOutside?.Invoke(tech, _entries[tech].Read(), isPreset);
    }

    /// <summary>
    /// Section names in the file. Any technology other than DLSS and FSR 3 falls to FSR1, matching
    /// PresetCatalog.For.
    /// </summary>
    private static string SectionName(UpscaleTech tech) => tech switch
    {
        UpscaleTech.Dlss => "DLSS",
        UpscaleTech.Fsr3 => "FSR3",
        _ => "FSR1",
    };
}
