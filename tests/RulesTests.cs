/*
 * Unit tests of the preset rules with no game running: how TunerState reads values as a preset or
 * as Custom, pins numbers and restores saved state, and how PresetCatalog maps and derives
 * presets.
 */
using MoreUpscalingSettings.Presets;
using Xunit;

namespace MoreUpscalingSettings.Tests;

public class TunerStateTests
{
    /// <summary>
    /// xUnit builds the class anew for each test, so each starts from the defaults.
    /// </summary>
    private readonly TunerState _state = new();

    [Fact]
    public void TheBasePresetWinsATieAndAnotherPresetsValuesReadAsThatPreset()
    {
        // DLAA shares DLSS Quality's values and comes first in the list.
        Assert.Equal("Quality", _state.CurrentPreset(UpscaleTech.Dlss).Key);

        // 50% on FSR 3's default Quality base matches Performance's values, so it reads as
        // Performance while the base stays Quality.
        _state.SetScale(UpscaleTech.Fsr3, 50);

        Assert.Equal("Performance", _state.CurrentPreset(UpscaleTech.Fsr3).Key);
        Assert.Equal("Quality", _state.Get(UpscaleTech.Fsr3).BaseKey);
    }

    [Fact]
    public void ValuesOfTheirOwnReadAsCustomAndKeepTheBasesGameSettingAndLevel()
    {
        _state.SelectPreset(UpscaleTech.Fsr3, "Balanced");
        // 55% matches no preset, so it is Custom but keeps Balanced's game setting and plug-in
        // level, with the factor 100 / 55.
        _state.SetScale(UpscaleTech.Fsr3, 55);

        var target = _state.TargetFor(UpscaleTech.Fsr3);
        Assert.True(_state.IsCustom(UpscaleTech.Fsr3));
        Assert.Equal(GameUpscaling.Balanced, _state.GameUpscale(UpscaleTech.Fsr3));
        Assert.Equal((int)Fsr3Level.Balanced, target.PluginLevel);
        Assert.Equal(100f / 55, target.ScaleFactor, 4);
    }

    [Fact]
    public void OutOfRangeScaleAndSharpnessArePinned()
    {
        // 20 is pinned up to 33 and 150 down to 100.
        _state.SetScale(UpscaleTech.Fsr3, 20);
        _state.SetSharpness(UpscaleTech.Fsr3, 150);

        Assert.Equal(33, _state.Get(UpscaleTech.Fsr3).ScalePercent);
        Assert.Equal(100, _state.Get(UpscaleTech.Fsr3).Sharpness);
    }

    [Fact]
    public void AnUnknownKeyLeavesTheStateAsItWas()
    {
        _state.SelectPreset(UpscaleTech.Fsr3, "Balanced");
        // The unknown key changes nothing: Balanced and its 59% remain.
        _state.SelectPreset(UpscaleTech.Fsr3, "Bogus");

        Assert.Equal("Balanced", _state.Get(UpscaleTech.Fsr3).BaseKey);
        Assert.Equal(59, _state.Get(UpscaleTech.Fsr3).ScalePercent);
    }

    [Fact]
    public void Fsr1RestoresItsPresetAndNoNumbers()
    {
        // FSR 1 takes only the key from saved state; its numbers come from the Balanced preset, 60
        // and 92.
        _state.Restore(UpscaleTech.Fsr1, new TechState { BaseKey = "Balanced", ScalePercent = 0, Sharpness = 0 });

        Assert.Equal(60, _state.Get(UpscaleTech.Fsr1).ScalePercent);
        Assert.Equal(92, _state.Get(UpscaleTech.Fsr1).Sharpness);
    }
}

public class PresetCatalogTests
{
    [Fact]
    public void DlssQualityStandsForTheGamesQualityRatherThanDlaa()
    {
        Assert.Equal("Quality", PresetCatalog.ForGameUpscale(UpscaleTech.Dlss, GameUpscaling.Quality).Key);
    }

    [Fact]
    public void Fsr3PercentsDeriveFromFactors()
    {
        Assert.Equal(59, PresetCatalog.Find(UpscaleTech.Fsr3, "Balanced").ScalePercent);
        Assert.Equal(33, PresetCatalog.Find(UpscaleTech.Fsr3, "UltraPerformance").ScalePercent);
    }
}
