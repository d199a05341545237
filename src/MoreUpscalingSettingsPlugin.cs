/*
 * Awake wires everything once. It builds the state, binds the config with that state's Quality
 * defaults, and only then loads the file into it. It creates the applier, gives the patch classes
 * their static callbacks, and patches last, so patched methods never find those fields unset.
 * TunerController then mediates between the Display menu, the state, the config and the applier.
 * Picks and slider moves update the state, save, refresh and schedule an apply. Changes to the
 * game's own Upscaling setting are adopted, and outside file edits are replayed.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using HoldfastGame;
using MEC;
using MoreUpscalingSettings.Apply;
using MoreUpscalingSettings.Menu;
using MoreUpscalingSettings.Presets;
using MoreUpscalingSettings.Settings;

namespace MoreUpscalingSettings;

[BepInPlugin(Guid, "MoreUpscalingSettings", "1.0.0")]
public class MoreUpscalingSettingsPlugin : BaseUnityPlugin
{
    public const string Guid = "com.galdalix.moreupscalingsettings";

    internal static ManualLogSource Log;

    private void Awake()
    {
        Log = Logger;

        var state = new TunerState();
        var config = new TunerConfig(Config, state);

        // This must follow the config's construction, which reads the untouched Quality defaults
        // from the same state.
        config.LoadInto(state);

        var applier = new UpscaleApplier(state);

        UpscalingRoutinePatch.Finished = applier.Apply;
        VideoSettingsPatches.Controller = new TunerController(state, config, applier);

        new Harmony(Guid).PatchAll(typeof(MoreUpscalingSettingsPlugin).Assembly);

        Logger.LogInfo("Ready");
    }
}

/// <summary>
/// Adds the upscaling controls to Holdfast's own Display settings.
///
/// The tuner shows the active technology's state. Inside it the player picks
/// a named preset or builds one on the two sliders; a value no preset names
/// reads as Custom. Changes are saved to the settings file and applied a
/// short while after they settle.
/// </summary>
internal sealed class TunerController
{
    /// <summary>
    /// The delay, in seconds, between the last change and the apply.
    /// </summary>
    private const float ApplyDelaySeconds = 0.2f;

    private readonly TunerState _state;
    private readonly TunerConfig _config;
    private readonly UpscaleApplier _applier;

    private HarperVideoSettings _settings;
    private TunerRows _rows;
    private PresetDropdown _dropdown;
    /// <summary>
    /// This is null until OnOptionsRead or OnPopulated first runs, so the first OnPopulated only
    /// records what it sees.
    /// </summary>
    private (int Technology, int Upscale)? _lastSeen;
    private CoroutineHandle _pendingApply;

    public TunerController(TunerState state, TunerConfig config, UpscaleApplier applier)
    {
        _state = state;
        _config = config;
        _applier = applier;

        // An edit on disk is taken as the player's answer, from the moment
        // it is saved.
        _config.EditedOutside += OnConfigEdited;
    }

    /// <summary>The tuner's rows.</summary>
    public TunerRows Rows => _rows;

    public void OnMenuBuilt(HarperVideoSettings settings)
    {
        // The rows are built once, and later calls return here. A failed build leaves _rows null,
        // so the next call retries.
        if (_rows != null || !TunerRows.TryBuild(settings, out _rows)) return;

        _settings = settings;
        _rows.Configure(OnScaleMoved, OnSharpnessMoved);
        _dropdown = new PresetDropdown(settings.Upscale, OnPresetPicked);
        RefreshMenu();

        MoreUpscalingSettingsPlugin.Log.LogInfo("Added the upscaling rows to the Display settings");
    }

    /// <summary>
    /// The game's own Upscaling setting changed since it was last seen: the
    /// plugin's preset selection follows it and is saved. The menu is
    /// refreshed on every call.
    /// </summary>
    public void OnPopulated(GraphicsOptionsCollection options)
    {
        var seen = (options.upscaleTechnology, options.upscale);

        // Only a real change is adopted. For example, FSR 3 moving from Balanced to Performance
        // selects the Performance preset and discards custom values.
        if (_lastSeen is { } previous &&
            (previous.Technology != seen.upscaleTechnology || previous.Upscale != seen.upscale))
        {
            var tech = (UpscaleTech)options.upscaleTechnology;
            _state.Adopt(tech, (GameUpscaling)options.upscale);
            _config.Save(_state, tech);
        }

        _lastSeen = seen;

        RefreshMenu();
    }

    /// <summary>
    /// Hands the game the Upscaling setting that stands in for the current
    /// state, and records it as seen so it is not taken for a change of the
    /// game's own.
    /// </summary>
    public void OnOptionsRead(GraphicsOptionsCollection options)
    {
        options.upscale = (int)_state.GameUpscale((UpscaleTech)options.upscaleTechnology);

        // Recording this write stops the next OnPopulated from adopting it as if the player had
        // made it.
        _lastSeen = (options.upscaleTechnology, options.upscale);
    }

    /// <summary>Video's own category is the one that carries the tuners.</summary>
    public void OnCategoryFiltered(HarperOptionsCategory category)
    {
        if (_rows == null || category != _rows.Category) return;

        // The rows are hidden when no active technology is found, or for FSR 1, which has no
        // sliders.
        _rows.HideUnless(UpscaleApplier.TryGetActiveTech(out var tech) && PresetCatalog.HasTuning(tech));
    }

    private void OnPresetPicked(string key)
    {
        UpscaleApplier.TryGetActiveTech(out var tech);
        _state.SelectPreset(tech, key);

        // The state is saved and the menu refreshed before the game is told, so the controls it
        // reads already show the new preset.
        _config.Save(_state, tech);
        RefreshMenu();
        SendToGame();
    }

    private void OnScaleMoved(int value)
    {
        UpscaleApplier.TryGetActiveTech(out var tech);
        _state.SetScale(tech, value);

        OnTuningMoved(tech);
    }

    private void OnSharpnessMoved(int value)
    {
        UpscaleApplier.TryGetActiveTech(out var tech);
        _state.SetSharpness(tech, value);

        OnTuningMoved(tech);
    }

    /// <summary>
    /// Slider moves only refresh the dropdown, since the slider already shows its own value. They
    /// do not notify the game.
    /// </summary>
    private void OnTuningMoved(UpscaleTech tech)
    {
        _config.Save(_state, tech);
        _dropdown.Show(tech, _state.CurrentPreset(tech));
        ScheduleApply();
    }

    /// <param name="isPreset">True when the preset itself was edited, false for one of the numbers.</param>
    private void OnConfigEdited(UpscaleTech tech, TechState saved, bool isPreset)
    {
        if (isPreset)
        {
            // A preset edit discards the file's numbers. Saving writes the preset's own numbers
            // back, and _isSaving keeps those writes from calling here again.
            _state.SelectPreset(tech, saved.BaseKey);
            _config.Save(_state, tech);
        }
        else
        {
            // A number edit replays the base and the clamped numbers into the state. It does not
            // write them back to the file.
            _state.Restore(tech, saved);
        }

        RefreshMenu();
        ScheduleApply();
    }

    private void SendToGame()
    {
        // The same callback a hand edit reaches, so the game rebuilds its
        // video options from the controls.
        AccessTools.Method(typeof(HarperVideoSettings), "HandleUIOptionValueChanged")
            .Invoke(_settings, new object[] { OptionsCollectionToNotify.Video });

        ScheduleApply();
    }

    /// <summary>
    /// Applies the state once the value rests, a short delay after the last
    /// change; a newer change replaces any apply still pending.
    /// </summary>
    private void ScheduleApply()
    {
        // Cancelling the pending call first means a run of slider moves ends in a single apply,
        // 0.2 seconds after the last one.
        Timing.KillCoroutines(_pendingApply);
        _pendingApply = Timing.CallDelayed(ApplyDelaySeconds, _applier.Apply);
    }

    private void RefreshMenu()
    {
        // Nothing is shown until OnMenuBuilt has built the rows and the dropdown.
        if (_rows == null) return;

        UpscaleApplier.TryGetActiveTech(out var tech);
        _rows.Show(_state.Get(tech), tech);
        _dropdown.Show(tech, _state.CurrentPreset(tech));
    }
}
