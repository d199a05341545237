/*
 * Harmony postfixes on the game's Video settings code that forward each menu event to the shared
 * TunerController: building the menu, filling it from options, reading options back, filtering a
 * category and enabling the panel. Every forward runs through Guard, so an exception in the mod is
 * logged instead of being thrown into the game's method.
 */
using System;
using HarmonyLib;
using HoldfastGame;

namespace MoreUpscalingSettings.Menu;

/// <summary>
/// Hooks on the Video tab.
/// </summary>
[HarmonyPatch]
internal static class VideoSettingsPatches
{
    /// <summary>
    /// Read when each hook fires; while it is null, each call throws inside Guard and only a log
    /// line results.
    /// </summary>
    internal static TunerController Controller;

    [HarmonyPostfix]
    [HarmonyPatch(typeof(HarperVideoSettings), "HookUIElementsEvents")]
    private static void AfterHooked(HarperVideoSettings __instance)
    {
        Guard("add the upscaling rows", () => Controller.OnMenuBuilt(__instance));
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(HarperVideoSettings), "PopulateUIElements")]
    private static void AfterPopulated(GameOptionsCollection gameOptions)
    {
        // Harmony fills gameOptions by matching the patched method's parameter name.
        Guard("show the upscaling settings", () => Controller.OnPopulated(gameOptions.GraphicsOptions));
    }

    /// <summary>
    /// The ref parameter is copied to a local, since a lambda cannot capture it.
    /// </summary>
    [HarmonyPostfix]
    [HarmonyPatch(typeof(HarperVideoSettings), "ReadOptions")]
    private static void AfterRead(ref GraphicsOptionsCollection graphicsOptionsCollection)
    {
        GraphicsOptionsCollection options = graphicsOptionsCollection;
        Guard("keep the upscaling preset", () => Controller.OnOptionsRead(options));
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(HarperOptionsCategory), "FilterOptions")]
    private static void AfterFiltered(HarperOptionsCategory __instance)
    {
        Guard("hide the upscaling rows", () => Controller.OnCategoryFiltered(__instance));
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(UIOptionsPanel), "_OnEnable")]
    private static void AfterEnabled(UIOptionsPanel __instance)
    {
        // Runs each time the options panel is enabled and joins the tuner rows into its
        // navigation.
        Guard("add the upscaling rows to navigation", () => MenuNavigation.Join(__instance, Controller.Rows));
    }

    /// <summary>
    /// Logs any failure rather than letting it reach the game's own code.
    /// </summary>
    private static void Guard(string action, Action body)
    {
        try
        {
            body();
        }
        catch (Exception ex)
        {
            MoreUpscalingSettingsPlugin.Log.LogError($"Could not {action}: {ex}");
        }
    }
}
