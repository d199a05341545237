/*
 * Checks the two rows the plug-in adds to the Display settings and its preset dropdown: their
 * places, ranges and labels, how picks and slider moves update the dropdown, the settings file and
 * the game's upscale value, when the rows hide, and their navigation links. Each test starts on
 * FSR 3's Quality.
 */
using System.IO;
using System.Linq;
using HoldfastGame;
using I2.Loc;
using MoreUpscalingSettings.Menu;
using Xunit;

namespace MoreUpscalingSettings.Tests;

[Collection(StartedGameCollection.Name)]
public class MenuJobTests
{
    private readonly StartedGame _game;

    public MenuJobTests(StartedGame game)
    {
        _game = game;
        _game.Reset();
    }

    [Fact]
    public void StartBindsEveryTechnologysSectionAndLogsReady()
    {
        // The log is captured once, when the fixture creates the plug-in.
        Assert.Contains("[Info   :MoreUpscalingSettings] Ready", _game.StartLog);
        var file = File.ReadAllText(_game.ConfigFilePath);
        // One section per technology: DLSS is 0, FSR 3 is 1, FSR 1 is 2.
        Assert.Contains("[DLSS]", file);
        Assert.Contains("[FSR3]", file);
        Assert.Contains("[FSR1]", file);
    }

    [Fact]
    public void TheRowsStandAfterTheUpscalingRowAndShowTheState()
    {
        var options = StandInGame.VideoSettings.Categories[0].Options;
        Assert.Equal(["Upscaling", "Render Scale", "Sharpness", "FPS Limiter"], options.Select(row => row.Label.text));
        Assert.Equal([0, 1, 2, 3], options.Select(row => row.transform.GetSiblingIndex()));
        // The scale slider runs 33 to 100, the bounds TunerState pins to, and starts at Quality's
        // rounded percent.
        Assert.Equal((33f, 100f), _game.Slider("Render Scale").Range);
        Assert.Equal((0f, 100f), _game.Slider("Sharpness").Range);
        Assert.Equal("67%", _game.Slider("Render Scale").SliderLabel);

        _game.Slider("Sharpness").SliderRef.value = 0;
        // For FSR 3 a sharpness of 0 reads Off; on technology 0, DLSS, it shows as a percent.
        Assert.Equal("Off", _game.Slider("Sharpness").SliderLabel);

        StandInGame.ChangeTechnology(0);
        Assert.Equal("0%", _game.Slider("Sharpness").SliderLabel);
    }

    [Fact]
    public void APickLocksTheSlidersOntoThePresetSavesItAndTellsTheGame()
    {
        // The plug-in's two entries come first, then the game's localized names.
        Assert.Equal(["Native AA", "Ultra Quality", ScriptLocalization.Options_Values.Quality, ScriptLocalization.Options_Values.Balanced,
            ScriptLocalization.Options_Values.Performance, ScriptLocalization.Options_Values.UltraPerformance], _game.Dropdown.options);

        _game.Pick("Performance");

        Assert.Equal(50, _game.Slider("Render Scale").SliderRef.value);
        Assert.Equal("50%", _game.Slider("Render Scale").SliderLabel);
        Assert.Equal("Performance", _game.FileValue("FSR3", "Preset"));
        Assert.Equal(2, StandInGame.Graphics.upscale);
    }

    [Fact]
    public void SliderMovesShowCustomOrTheMatchingPresetAndArePinned()
    {
        _game.Slider("Render Scale").SliderRef.value = 55;
        // A value no preset has appends Custom as the last entry; moving onto 50 shows Performance
        // again.
        Assert.Equal("Custom", _game.Dropdown.caption);
        Assert.Equal("Custom", _game.Dropdown.options.Last());

        _game.Slider("Render Scale").SliderRef.value = 50;
        Assert.Equal("Performance", _game.Dropdown.caption);

        _game.Slider("Render Scale").SliderRef.value = 150;
        // A move past the top is saved pinned to 100.
        Assert.Equal("100", _game.FileValue("FSR3", "RenderScale"));
    }

    [Fact]
    public void TheGamesOwnSettingIsAdoptedAndReadBackWithoutAdoptingAgain()
    {
        // A change made through the game's own setting is adopted as the FSR 3 base and saved.
        StandInGame.ChangeUpscaleElsewhere(1);
        Assert.Equal("Balanced", _game.Dropdown.caption);
        Assert.Equal("Balanced", _game.FileValue("FSR3", "Preset"));

        // Values that read as Performance, on the Balanced base: the game gets Performance, and
        // populating with it adopts nothing.
        _game.Slider("Render Scale").SliderRef.value = 50;
        // Repopulating at 50% sends the game Performance's 2, yet the saved base stays Balanced,
        // so that value is not adopted back; at a custom 55% the game gets the base's 1.
        StandInGame.ChangeTechnology(1);
        Assert.Equal(2, StandInGame.Graphics.upscale);
        Assert.Equal("Balanced", _game.FileValue("FSR3", "Preset"));

        _game.Slider("Render Scale").SliderRef.value = 55;
        StandInGame.ChangeTechnology(1);
        Assert.Equal(1, StandInGame.Graphics.upscale);
        Assert.Equal("Custom", _game.Dropdown.caption);
    }

    [Fact]
    public void TheRowsAreHiddenForFsr1AndWhileUpscalingIsOff()
    {
        bool Shown() => _game.Row("Render Scale").gameObject.activeSelf && _game.Row("Sharpness").gameObject.activeSelf;
        void Filter() => StandInGame.VideoSettings.Categories[0].FilterOptions();

        // FSR 1 hides both rows, DLSS shows them, and upscaling off hides them once filtering
        // reruns.
        StandInGame.ChangeTechnology(2);
        Assert.False(_game.Row("Render Scale").gameObject.activeSelf);
        Assert.False(_game.Row("Sharpness").gameObject.activeSelf);

        StandInGame.ChangeTechnology(0);
        Assert.True(Shown());

        StandInGame.Graphics.UpscalingEnabled = false;
        Filter();
        Assert.False(Shown());

        StandInGame.Graphics.UpscalingEnabled = true;
        StandInGame.ChangeTechnology(1);
        Assert.True(Shown());
    }

    [Fact]
    public void EnablingThePanelJoinsTheRowsToNavigationInTheirPlaces()
    {
        // Enabling the panel must list each row's scrollable item in row order and link
        // Upscaling's Down to Render Scale.
        StandInGame.Panel._OnEnable();

        var item = (string label) => _game.Row(label).GetComponentInChildren<UIAutoScrollableListItem>(true);
        string[] order = ["Upscaling", "Render Scale", "Sharpness", "FPS Limiter"];
        Assert.Equal(order.Select(item), StandInGame.Panel.AutoScrollableViewUtil.Items);
        Assert.Same(item("Render Scale"), item("Upscaling").Down);
    }

    [Fact]
    public void AHookBeforeTheControllerLogsAndDoesNotThrow()
    {
        var controller = VideoSettingsPatches.Controller;
        // With no controller the hide hook must log and return; the finally restores the
        // controller that every later test needs.
        VideoSettingsPatches.Controller = null;
        try
        {
            var log = StartedGame.CaptureLog(() => StandInGame.VideoSettings.Categories[0].FilterOptions());
            Assert.Contains("Could not hide the upscaling rows", log);
        }
        finally
        {
            VideoSettingsPatches.Controller = controller;
        }
    }
}
