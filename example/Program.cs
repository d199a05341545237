// The host's part: starts the stand-in game, loads the plug-in as the BepInEx loader does, opens the Display
// settings, then takes the player's actions from standard input, one a line, and prints the screen after each.
using System;
using System.Linq;
using HoldfastGame;
using MEC;
using MoreUpscalingSettings;
using UnityEngine;

const string Usage = "Commands: pick LABEL | scale N | sharpness N | tech Dlss|Fsr3|Fsr1 | upscale Quality|Balanced|Performance|UltraPerformance | reload";
string[] techs = ["Dlss", "Fsr3", "Fsr1"];
string[] upscales = ["Quality", "Balanced", "Performance", "UltraPerformance"];

StandInGame.Start(upscaleTechnology: 1, upscale: 0, upscalingEnabled: true);
// Added after Start, so the game's options, camera components and Video panel already exist when
// the plug-in's Awake runs.
var plugin = new GameObject("BepInEx_Manager").AddComponent<MoreUpscalingSettingsPlugin>();
StandInGame.OpenDisplaySettings();
StandInGame.ApplyGraphicsOptions();
PrintScreen();

for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    // The line splits into at most two trimmed parts: "pick Ultra Performance" gives the command
    // "pick" and the argument "Ultra Performance", so entry texts with spaces stay whole.
    var words = line.Split(' ', 2, StringSplitOptions.TrimEntries);
    var argument = words.Length > 1 ? words[1] : "";
    var dropdown = StandInGame.VideoSettings.Upscale;
    switch (words[0])
    {
        case "pick" when dropdown.options.Contains(argument):
            // Setting value raises onValueChanged only when the index differs; the game's handler
            // then stores, shows and applies the options.
            dropdown.value = dropdown.options.IndexOf(argument);
            break;
        case "scale" or "sharpness" when int.TryParse(argument, out var value):
            // The number goes to the slider in the row with that label; if no row has that label,
            // First throws and the session ends.
            Slider(words[0] == "scale" ? "Render Scale" : "Sharpness").SliderRef.value = value;
            break;
        case "tech" when techs.Contains(argument):
            StandInGame.ChangeTechnology(Array.IndexOf(techs, argument));
            break;
        case "upscale" when upscales.Contains(argument):
            // Changes the stored setting without the dropdown's event, as a change made outside
            // the Video settings would.
            StandInGame.ChangeUpscaleElsewhere(Array.IndexOf(upscales, argument));
            break;
        case "reload":
            plugin.Config.Reload();
            break;
        default:
            Console.WriteLine(Usage);
            // An unknown or refused command prints the usage and skips both the clock and the
            // screen.
            continue;
    }

    Timing.Advance(1f);
    PrintScreen();
}

UISlider Slider(string label) => StandInGame.VideoSettings.Categories[0].Options
    .First(row => row.Label.text == label).GetComponentInChildren<UISlider>(true);

void PrintScreen()
{
    Console.WriteLine("Video");
    foreach (var row in StandInGame.VideoSettings.Categories[0].Options)
    {
        var dropdown = row.GetComponentInChildren<TMPro.TMP_Dropdown>(true);
        var shown = dropdown != null ? dropdown.caption : row.GetComponentInChildren<UISlider>(true).SliderLabel;
        Console.WriteLine($"  {row.Label.text,-14}{shown}{(row.gameObject.activeSelf ? "" : "  (hidden)")}");
    }

    var upscale = StandInGame.VideoSettings.Upscale;
    Console.WriteLine("  Upscaling entries: " + string.Join(" | ", upscale.options.Select((entry, i) => i == upscale.value ? $"[{entry}]" : entry)));

    var manager = GraphicsOptionsManager.Instance;
    if (manager.CameraDLSS.enabled)
        Console.WriteLine($"Upscaler: DLSS, level {manager.CameraDLSS.DLSSQuality}");
    else if (manager.CameraFSR.enabled)
        Console.WriteLine($"Upscaler: FSR 3, level {manager.CameraFSR.FSRQuality}, scale factor {manager.CameraFSR.ScaleFactor:0.###}, " +
            $"sharpening {(manager.CameraFSR.sharpening ? "on" : "off")}, sharpness {manager.CameraFSR.sharpness:0.##}");
    else
        Console.WriteLine($"Upscaler: URP filter {manager.CameraRenderAsset.upscalingFilter}, render scale {manager.CameraRenderAsset.renderScale:0.##}, " +
            $"sharpness {manager.CameraRenderAsset.fsrSharpness:0.##}{(manager.CameraRenderAsset.fsrOverrideSharpness ? "" : " (not overridden)")}");
    Console.WriteLine();
}
