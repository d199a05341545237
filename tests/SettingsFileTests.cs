/*
 * Checks the settings file: picks and moves saved at once and restored by a new TunerConfig,
 * EditedOutside firing only for outside changes, and hand edits of the preset or numbers being
 * taken up, pinned or refused.
 */
using System.IO;
using BepInEx.Configuration;
using MoreUpscalingSettings.Presets;
using MoreUpscalingSettings.Settings;
using Xunit;

namespace MoreUpscalingSettings.Tests;

[Collection(StartedGameCollection.Name)]
public class SettingsFileTests
{
    private readonly StartedGame _game;

    public SettingsFileTests(StartedGame game)
    {
        _game = game;
        _game.Reset();
    }

    [Fact]
    public void PicksAndMovesAreSavedAtOnceAndANewStartRestoresThem()
    {
        _game.Pick("Balanced");
        _game.Slider("Render Scale").SliderRef.value = 55;
        Assert.Equal("Balanced", _game.FileValue("FSR3", "Preset"));
        Assert.Equal("55", _game.FileValue("FSR3", "RenderScale"));

        var state = new TunerState();
        // A fresh TunerState loaded from the same file stands for a new start.
        new TunerConfig(new ConfigFile(_game.ConfigFilePath), state).LoadInto(state);

        Assert.True(state.IsCustom(UpscaleTech.Fsr3));
        Assert.Equal("Balanced", state.Get(UpscaleTech.Fsr3).BaseKey);
        Assert.Equal(55, state.Get(UpscaleTech.Fsr3).ScalePercent);
    }

    [Fact]
    public void OnlyEditsFromOutsideAreReported()
    {
        // A separate file and config, so the fixture's plug-in sees none of these writes or
        // reloads.
        var path = Path.Combine(Path.GetDirectoryName(_game.ConfigFilePath), "own-saves.cfg");
        var file = new ConfigFile(path);
        var state = new TunerState();
        var config = new TunerConfig(file, state);
        var edits = 0;
        config.EditedOutside += (_, _, _) => edits++;

        state.SelectPreset(UpscaleTech.Fsr3, "Balanced");
        // The config's own save must not count as an outside edit.
        config.Save(state, UpscaleTech.Fsr3);
        Assert.Equal(0, edits);

        // Changing Balanced's saved 59 to 70 and reloading is one outside edit.
        File.WriteAllText(path, File.ReadAllText(path).Replace("RenderScale = 59", "RenderScale = 70"));
        file.Reload();
        Assert.Equal(1, edits);
    }

    [Fact]
    public void AHandEditedPresetIsSelectedAndItsNumbersWritten()
    {
        _game.EditFile("FSR3", "Preset", "Performance");
        _game.Plugin.Config.Reload();

        Assert.Equal("Performance", _game.Dropdown.caption);
        // The hand-picked preset's number is written back: 50 for Performance.
        Assert.Equal("50", _game.FileValue("FSR3", "RenderScale"));
    }

    [Fact]
    public void AHandEditedNumberIsShownAndAppliedAsItStands()
    {
        _game.EditFile("FSR3", "RenderScale", "80");
        _game.Plugin.Config.Reload();
        // The advance lets the delayed apply run, giving the FSR 3 factor 100 / 80 = 1.25.
        MEC.Timing.Advance(1f);

        Assert.Equal("80%", _game.Slider("Render Scale").SliderLabel);
        Assert.Equal("Custom", _game.Dropdown.caption);
        Assert.Equal(1.25f, HoldfastGame.GraphicsOptionsManager.Instance.CameraFSR.ScaleFactor, 4);
    }

    [Fact]
    public void BadValuesArePinnedWithoutWritingBackOrRefused()
    {
        _game.EditFile("FSR3", "RenderScale", "140");
        _game.Plugin.Config.Reload();
        // 140 is shown pinned at 100% while the file keeps the hand-written 140; an unknown preset
        // name leaves the dropdown on Native AA.
        Assert.Equal("100%", _game.Slider("Render Scale").SliderLabel);
        Assert.Equal("140", _game.FileValue("FSR3", "RenderScale"));

        _game.EditFile("FSR3", "Preset", "Bogus");
        _game.Plugin.Config.Reload();
        Assert.Equal("Native AA", _game.Dropdown.caption);
    }
}
