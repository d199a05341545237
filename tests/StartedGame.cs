using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using HoldfastGame;
using MEC;
using TMPro;
using UnityEngine;
using Xunit;

namespace MoreUpscalingSettings.Tests;

/// <summary>
/// The stand-in game with the plug-in loaded as the BepInEx loader loads it (settings file in a temp
/// folder) and the Display settings open. Harmony's patches are process-wide, so it starts once.
/// </summary>
public sealed class StartedGame : IDisposable
{
    public StartedGame()
    {
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "MoreUpscalingSettings.Tests", Guid.NewGuid().ToString("N"));
        StandInGame.Start(upscaleTechnology: 1, upscale: 0, upscalingEnabled: true);
        StartLog = CaptureLog(() => Plugin = new GameObject("BepInEx_Manager").AddComponent<MoreUpscalingSettingsPlugin>());
        StandInGame.OpenDisplaySettings();
        StandInGame.ApplyGraphicsOptions();
    }

    public void Dispose() => Directory.Delete(Paths.ConfigPath, recursive: true);

    public MoreUpscalingSettingsPlugin Plugin { get; private set; }

    public string StartLog { get; }

    public string ConfigFilePath => Path.Combine(Paths.ConfigPath, MoreUpscalingSettingsPlugin.Guid + ".cfg");

    public TMP_Dropdown Dropdown => StandInGame.VideoSettings.Upscale;

    public HarperSettingsOption Row(string label) => StandInGame.VideoSettings.Categories[0].Options.Single(row => row.Label.text == label);

    public UISlider Slider(string label) => Row(label).GetComponentInChildren<UISlider>(true);

    /// <summary>Upscaling on, FSR 3 on its Quality preset, and no apply pending.</summary>
    public void Reset()
    {
        StandInGame.Graphics.UpscalingEnabled = true;
        StandInGame.ChangeTechnology(1);
        Pick("Quality");
        Timing.Advance(1f);
    }

    /// <summary>The player picks an entry, even the one the dropdown already shows.</summary>
    public void Pick(string label)
    {
        Dropdown.SetValueWithoutNotify(-1);
        Dropdown.value = Dropdown.options.IndexOf(label);
    }

    public string FileValue(string section, string key) => Entry(section, key).Match(File.ReadAllText(ConfigFilePath)).Groups[2].Value;

    public void EditFile(string section, string key, string value) =>
        File.WriteAllText(ConfigFilePath, Entry(section, key).Replace(File.ReadAllText(ConfigFilePath), "${1}" + value));

    public static string CaptureLog(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    private static Regex Entry(string section, string key) => new($@"(\[{section}\][^\[]*?^{key} = )([^\r\n]*)", RegexOptions.Multiline);
}

[CollectionDefinition(Name)]
public sealed class StartedGameCollection : ICollectionFixture<StartedGame>
{
    public const string Name = "Started game";
}
