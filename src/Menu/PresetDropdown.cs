/*
 * Takes over the game's TMP dropdown. It replaces the dropdown's listeners, refills it with the
 * active technology's presets on every Show, and keeps a key list parallel to the labels. A picked
 * index is mapped back to a key for the callback. Custom is added only when the state names no
 * preset, and picking it does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreUpscalingSettings.Presets;
using TMPro;

namespace MoreUpscalingSettings.Menu;

/// <summary>
/// The technology's presets, shown in the game's Upscaling dropdown. Picking
/// a named entry locks the sliders onto that preset; a value the sliders
/// were left on names no entry and shows as Custom. The keys behind the
/// displayed labels are what the applier and the config file read, so
/// labels stay free to carry the game's own names for them.
/// </summary>
internal sealed class PresetDropdown
{
    private const string CustomLabel = "Custom";

    private readonly TMP_Dropdown _dropdown;
    private readonly List<string> _keys = new();

    public PresetDropdown(TMP_Dropdown dropdown, Action<string> onPicked)
    {
        _dropdown = dropdown;
        // RemoveAllListeners clears listeners added in code. Any serialized on the component are
        // not affected by it.
        _dropdown.onValueChanged.RemoveAllListeners();
        _dropdown.onValueChanged.AddListener(index => OnPicked(index, onPicked));
    }

    /// <summary>Repopulate for the technology and show its state; no current preset reads as Custom.</summary>
    public void Show(UpscaleTech tech, UpscalePreset current)
    {
        _keys.Clear();
        _keys.AddRange(PresetCatalog.For(tech).Select(p => p.Key));

        // The game's own names wherever the preset is one of its Upscaling
        // choices; the plugin's extra levels keep their own. Keys align with
        // labels index for index, Custom last when it applies.
        var items = PresetCatalog.For(tech).Select(LabelOf).ToList();

        // For example, custom DLSS shows its five presets with Custom at index 5.
        if (current == null)
        {
            _keys.Add(CustomLabel);
            items.Add(CustomLabel);
        }

        _dropdown.ClearOptions();
        _dropdown.AddOptions(items);
        // Setting the value without notify keeps a refresh from firing OnPicked and re-selecting a
        // preset.
        _dropdown.SetValueWithoutNotify(_keys.IndexOf(current?.Key ?? CustomLabel));
        _dropdown.RefreshShownValue();
    }

    private void OnPicked(int index, Action<string> onPicked)
    {
        // Custom and out-of-range indices are ignored, so only real keys reach the controller.
        if (index < 0 || index >= _keys.Count || _keys[index] == CustomLabel) return;

        onPicked(_keys[index]);
    }

    /// <summary>
    /// The game's localised option text for an entry it names, the plugin's
    /// own label for the rest.
    /// </summary>
    private static string LabelOf(UpscalePreset preset)
    {
        // DLAA and the FSR 3 levels that are not game choices keep the plugin's label.
        if (!preset.IsGamePreset) return preset.Label;

        return preset.GameUpscale switch
        {
            GameUpscaling.Quality => I2.Loc.ScriptLocalization.Options_Values.Quality,
            GameUpscaling.Balanced => I2.Loc.ScriptLocalization.Options_Values.Balanced,
            GameUpscaling.Performance => I2.Loc.ScriptLocalization.Options_Values.Performance,
            _ => I2.Loc.ScriptLocalization.Options_Values.UltraPerformance,
        };
    }
}
