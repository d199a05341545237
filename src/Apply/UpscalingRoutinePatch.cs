/*
 * Wraps the game's upscaling coroutine so that Finished fires once the routine has yielded its
 * last value. The postfix replaces the returned enumerator only when state is true. The wrapper
 * passes every value through, then invokes subscribers and logs their exceptions.
 */
using System;
using System.Collections.Generic;
using HoldfastGame;
using HarmonyLib;

namespace MoreUpscalingSettings.Apply;

/// <summary>
/// Hooks on the game's own upscaling setup routine, so that the tuned settings are
/// applied once that routine has run to its end.
/// </summary>
[HarmonyPatch(typeof(GraphicsOptionsManager), "SetUpscalingProperties")]
internal static class UpscalingRoutinePatch
{
    /// <summary>
    /// Raised after the game's upscaling routine has finished.
    /// </summary>
    internal static Action Finished;

    private static void Postfix(ref IEnumerator<float> __result, bool state)
    {
        // When state is false the routine runs unwrapped and Finished does not fire.
        if (state)
        {
            __result = RunThenApply(__result);
        }
    }

    private static IEnumerator<float> RunThenApply(IEnumerator<float> routine)
    {
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }

        // Reached only when the routine ends normally; if MoveNext throws, Finished is not
        // invoked.
        try
        {
            Finished?.Invoke();
        }
        catch (Exception ex)
        {
            MoreUpscalingSettingsPlugin.Log.LogError($"Could not apply the upscaling settings: {ex}");
        }
    }
}
