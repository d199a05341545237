/*
 * Pushes the tuned render scale, sharpness and quality level into whichever upscaler component the
 * game is running. Apply reads the active tech from the game's graphics options and takes that
 * tech's target from the shared TunerState. It then passes the target to the matching writer: the
 * URP asset for FSR1, the FSR3 component, or the DLSS component. Each writer returns without
 * change when its component is missing or inactive.
 */
using AEG.DLSS;
using HoldfastGame;
using HarmonyLib;
using MoreUpscalingSettings.Presets;
using TND.FSR;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace MoreUpscalingSettings.Apply;

/// <summary>
/// Re-asserts the tuned upscaler settings after the game has applied its own.
///
/// The technology used is always the one the game is running.
/// </summary>
internal sealed class UpscaleApplier
{
    private readonly TunerState _state;

    public UpscaleApplier(TunerState state)
    {
        _state = state;
    }

    /// <summary>
    /// False when upscaling is not enabled at all.
    /// </summary>
    public static bool TryGetActiveTech(out UpscaleTech tech)
    {
        var graphics = GameOptionsCollectionManager.Instance?.GameOptions?.GraphicsOptions;
        // With no options loaded, tech falls back to Fsr3 and the method returns false; otherwise
        // the game's integer is cast straight onto UpscaleTech.
        tech = graphics == null ? UpscaleTech.Fsr3 : (UpscaleTech)graphics.upscaleTechnology;
        return graphics != null && graphics.UpscalingEnabled;
    }

    public void Apply()
    {
        var manager = GraphicsOptionsManager.Instance;
        if (manager == null || !TryGetActiveTech(out var tech))
        {
            return;
        }

        ApplyTo(manager, _state.TargetFor(tech));
    }

    private static void ApplyTo(GraphicsOptionsManager manager, UpscaleTarget target)
    {
        switch (target.Tech)
        {
            case UpscaleTech.Fsr1:
                ApplyFsr1(manager.CameraRenderAsset, target);
                break;
            case UpscaleTech.Fsr3:
                ApplyFsr3(manager.CameraFSR, target);
                break;
            // Dlss, and any value outside the enum, lands here.
            default:
                ApplyDlss(manager.CameraDLSS, target);
                break;
        }
    }

    /// <summary>
    /// Only written while FSR is the selected upscaling filter.
    /// </summary>
    private static void ApplyFsr1(UniversalRenderPipelineAsset asset, UpscaleTarget target)
    {
        if (asset == null || asset.upscalingFilter != UpscalingFilterSelection.FSR)
        {
            return;
        }

        asset.renderScale = target.RenderScale;
        // URP uses fsrSharpness only while this override is on.
        asset.fsrOverrideSharpness = true;
        asset.fsrSharpness = target.Sharpness;
    }

    /// <summary>
    /// The quality level is only set when it differs from the current one.
    /// </summary>
    private static void ApplyFsr3(FSR3_URP fsr, UpscaleTarget target)
    {
        if (fsr == null || !fsr.enabled)
        {
            return;
        }

        // PluginLevel has to be a number in the FSR3 plugin's own quality order.
        var level = (FSR3_Quality)target.PluginLevel;
        if (fsr.FSRQuality != level)
        {
            fsr.OnSetQuality(level);
        }

        // The scale factor, sharpening flag and sharpness are written on every call, even when the
        // level is unchanged.
        fsr.OnSetAdaptiveQuality(target.ScaleFactor);
        fsr.sharpening = target.IsSharpening;
        fsr.sharpness = target.Sharpness;
    }

    private static void ApplyDlss(DLSS_URP dlss, UpscaleTarget target)
    {
        var quality = (DLSS_Quality)target.PluginLevel;
        // For DLSS, only the quality level is written; the target's scale and sharpness are
        // unused, and an unchanged level returns early.
        if (dlss == null || !dlss.enabled || dlss.DLSSQuality == quality)
        {
            return;
        }

        dlss.OnSetQuality(quality);
    }
}
