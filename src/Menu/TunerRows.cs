/*
 * Adds two cloned slider rows, Render Scale and Sharpness, to the game's Video category and keeps
 * their labels in step with the running upscaler. TryBuild uses the upscaling row as the anchor
 * and the FPS limiter row as the template, then splices the new rows in after the anchor, both in
 * the scene hierarchy and in the category's option array. After that, Configure sets ranges and
 * callbacks, Show pushes a state's values in, and HideUnless disables or enables the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HoldfastGame;
using MoreUpscalingSettings.Apply;
using MoreUpscalingSettings.Presets;
using UnityEngine;

namespace MoreUpscalingSettings.Menu;

/// <summary>
/// The upscaling settings that sit in the game's Video category. Render Scale
/// and Sharpness are cloned from an existing slider row and placed right after
/// the upscaling row.
/// </summary>
internal sealed class TunerRows
{
    /// <summary>
    /// Shown instead of a number when FSR3 sharpening is at zero.
    /// </summary>
    private const string OffLabel = "Off";

    private const string PercentFormat = "{0}%";

    private readonly SliderRow _renderScale;
    private readonly SliderRow _sharpness;

    /// <summary>
    /// Set by Show and true only for FSR3, where FormatSharpness prints OffLabel at zero.
    /// </summary>
    private bool _isSharpnessOffAtZero;

    public HarperOptionsCategory Category { get; }

    private TunerRows(HarperOptionsCategory category, HarperSettingsOption template, Transform parent)
    {
        Category = category;
        _renderScale = SliderRow.Clone(template, parent, "Render Scale");
        _renderScale.Format = FormatPercent;
        _sharpness = SliderRow.Clone(template, parent, "Sharpness");
        _sharpness.Format = FormatSharpness;
    }

    public IEnumerable<HarperSettingsOption> Rows => [_renderScale.Row, _sharpness.Row];

    /// <summary>
    /// Returns false with rows left null if the anchor, template or owning category is missing;
    /// nothing is cloned in that case.
    /// </summary>
    public static bool TryBuild(HarperVideoSettings settings, out TunerRows rows)
    {
        rows = null;

        var anchor = settings.Upscale.GetComponentInParent<HarperSettingsOption>();
        var template = settings.FPSLimiter.GetComponentInParent<HarperSettingsOption>();
        var category = settings.Categories.FirstOrDefault(c => c.Options.Contains(anchor));
        if (anchor == null || template == null || category == null)
        {
            return false;
        }

        rows = new TunerRows(category, template, anchor.transform.parent);
        rows.Insert(anchor);
        return true;
    }

    public void Configure(Action<int> onScaleMoved, Action<int> onSharpnessMoved)
    {
        // Render scale runs from 33 to 100 percent; sharpness runs from 0 to 100.
        _renderScale.Configure(PresetCatalog.MinScalePercent, PresetCatalog.MaxScalePercent, onScaleMoved);
        _sharpness.Configure(PresetCatalog.MinSharpness, PresetCatalog.MaxSharpness, onSharpnessMoved);
    }

    public void Show(TechState state, UpscaleTech tech)
    {
        // Set before the values are shown, so that later sharpness labels follow the new tech.
        _isSharpnessOffAtZero = tech == UpscaleTech.Fsr3;
        _renderScale.Show(state.ScalePercent);
        _sharpness.Show(state.Sharpness);
    }

    /// <summary>
    /// Disables both rows unless they apply to the current settings, and enables them again when they do.
    /// </summary>
    public void HideUnless(bool isRelevant)
    {
        foreach (var option in Rows)
        {
            option.SetEnabled(isRelevant);
        }
    }

    private void Insert(HarperSettingsOption anchor)
    {
        // Render Scale goes right after the anchor and Sharpness after Render Scale, the same
        // order used in the options array below.
        PlaceAfter(_renderScale.Row, anchor);
        PlaceAfter(_sharpness.Row, _renderScale.Row);

        var options = Category.Options.ToList();
        // Example: an anchor at index 4 puts Render Scale at 5 and Sharpness at 6, and later
        // options move down by two.
        options.InsertRange(options.IndexOf(anchor) + 1, Rows);
        Category.Options = options.ToArray();
    }

    private static void PlaceAfter(HarperSettingsOption row, HarperSettingsOption previous)
    {
        row.transform.SetSiblingIndex(previous.transform.GetSiblingIndex() + 1);
    }

    private static string FormatPercent(int value)
    {
        return string.Format(PercentFormat, value);
    }

    private string FormatSharpness(int value)
    {
        // With FSR3, 0 reads Off; with other techs, 0 reads 0%.
        return _isSharpnessOffAtZero && value <= 0 ? OffLabel : FormatPercent(value);
    }
}
