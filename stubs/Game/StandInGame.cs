// Stand-in for the game itself, as far as the host's part needs it: its start, the Video settings panel as
// its prefab holds it (built in code), the opening of the Display settings, and the places where the game
// applies its graphics options or changes them outside the Video settings.
using AEG.DLSS;
using TMPro;
using TND.FSR;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace HoldfastGame;

public static class StandInGame
{
    public static UIOptionsPanel Panel { get; private set; }

    public static HarperVideoSettings VideoSettings { get; private set; }

    public static GraphicsOptionsCollection Graphics => GameOptionsCollectionManager.Instance.GameOptions.GraphicsOptions;

    /// <summary>Loads the options, sets up the camera's upscalers and builds the Video settings panel.</summary>
    public static void Start(int upscaleTechnology, int upscale, bool upscalingEnabled)
    {
        GameOptionsCollectionManager.Instance = new GameOptionsCollectionManager
        {
            GameOptions = new GameOptionsCollection
            {
                GraphicsOptions = new GraphicsOptionsCollection
                {
                    upscaleTechnology = upscaleTechnology, upscale = upscale, UpscalingEnabled = upscalingEnabled,
                },
            },
        };

        var camera = new GameObject("Main Camera");
        var manager = camera.AddComponent<GraphicsOptionsManager>();
        manager.CameraDLSS = camera.AddComponent<DLSS_URP>();
        manager.CameraFSR = camera.AddComponent<FSR3_URP>();
        manager.CameraRenderAsset = new UniversalRenderPipelineAsset();
        GraphicsOptionsManager.Instance = manager;

        BuildPanel();
    }

    public static void OpenDisplaySettings()
    {
        VideoSettings.HookUIElementsEvents();
        ShowOptions();
        Panel._OnEnable();
    }

    /// <summary>Runs the game's upscaling routine to its end, as the game does when it applies its options.</summary>
    public static void ApplyGraphicsOptions()
    {
        var routine = GraphicsOptionsManager.Instance.SetUpscalingProperties(Graphics.UpscalingEnabled);
        while (routine.MoveNext())
        {
        }
    }

    /// <summary>The player picks another upscaling technology: the game reads, stores, shows and applies its options.</summary>
    public static void ChangeTechnology(int upscaleTechnology)
    {
        Graphics.upscaleTechnology = upscaleTechnology;
        VideoSettings.HandleUIOptionValueChanged(OptionsCollectionToNotify.Video);
    }

    /// <summary>The game's own Upscaling setting is changed elsewhere (its main menu); the Video settings show it again.</summary>
    public static void ChangeUpscaleElsewhere(int upscale)
    {
        Graphics.upscale = upscale;
        ShowOptions();
        ApplyGraphicsOptions();
    }

    /// <summary>The Video settings show the stored options, and each category the options that apply.</summary>
    internal static void ShowOptions()
    {
        VideoSettings.PopulateUIElements(GameOptionsCollectionManager.Instance.GameOptions);
        foreach (var category in VideoSettings.Categories) category.FilterOptions();
    }

    private static void BuildPanel()
    {
        var panel = new GameObject("Options Panel");
        Panel = panel.AddComponent<UIOptionsPanel>();
        VideoSettings = panel.AddComponent<HarperVideoSettings>();

        var video = new GameObject("Video");
        video.transform.parent = panel.transform;
        var category = video.AddComponent<HarperOptionsCategory>();

        var upscaling = Row(category, "Upscaling");
        VideoSettings.Upscale = upscaling.Control.AddComponent<TMP_Dropdown>();

        var fpsLimiter = Row(category, "FPS Limiter");
        VideoSettings.FPSLimiter = fpsLimiter.Control.AddComponent<UISlider>();
        fpsLimiter.Control.AddComponent<Slider>().SetValueWithoutNotify(144);
        VideoSettings.FPSLimiter.SetSliderProperties(30, 240, true, 1f);
        VideoSettings.FPSLimiter.SetSliderLabel("144");

        VideoSettings.Categories = [category];
        category.Options = [upscaling.Option, fpsLimiter.Option];
        Panel.OwnItems.AddRange(panel.GetComponentsInChildren<UIAutoScrollableListItem>(true));
    }

    private static (HarperSettingsOption Option, GameObject Control) Row(HarperOptionsCategory category, string label)
    {
        var row = new GameObject(label);
        row.transform.parent = category.transform;
        row.AddComponent<UIAutoScrollableListItem>();

        var text = new GameObject("Label");
        text.transform.parent = row.transform;
        text.AddComponent<TextMeshProUGUI>().text = label;

        var control = new GameObject("Control");
        control.transform.parent = row.transform;
        return (row.AddComponent<HarperSettingsOption>(), control);
    }
}
