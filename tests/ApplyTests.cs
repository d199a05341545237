/*
 * Checks what reaches the game's upscaler components: the FSR 3 level, scale factor and sharpening
 * written at the end of the upscaling routine, FSR 1's render asset values, the DLSS level, and
 * the delayed apply after slider moves. All tests share one started game, which the constructor
 * resets first.
 */
using AEG.DLSS;
using HoldfastGame;
using MEC;
using MoreUpscalingSettings.Apply;
using TND.FSR;
using UnityEngine.Rendering.Universal;
using Xunit;

namespace MoreUpscalingSettings.Tests;

/// <summary>
/// xUnit runs a collection's tests one at a time, which the shared game and its statics need.
/// </summary>
[Collection(StartedGameCollection.Name)]
public class ApplyTests
{
    private readonly StartedGame _game;
    private readonly FSR3_URP _fsr3 = GraphicsOptionsManager.Instance.CameraFSR;

    public ApplyTests(StartedGame game)
    {
        _game = game;
        _game.Reset();
    }

    [Fact]
    public void TheRoutineEndsWithTheFsr3LevelOfTheBaseAndTheCustomValues()
    {
        _game.Pick("Ultra Quality");
        _game.Slider("Render Scale").SliderRef.value = 80;
        _game.Slider("Sharpness").SliderRef.value = 0;
        Timing.Advance(1f);
        // Puts the scale back to 1 after the delayed apply, so the asserts show what the routine's
        // end wrote: Ultra Quality's level with the custom 80%, that is 100 / 80 = 1.25, and
        // sharpening off.
        _fsr3.OnSetAdaptiveQuality(1f);

        StandInGame.ApplyGraphicsOptions();

        Assert.Equal(FSR3_Quality.UltraQuality, _fsr3.FSRQuality);
        Assert.Equal(1.25f, _fsr3.ScaleFactor, 4);
        Assert.False(_fsr3.sharpening);
        Assert.Equal(0f, _fsr3.sharpness);
    }

    [Fact]
    public void Fsr1GetsScaleAndSharpnessOnlyWhileTheFilterIsFsr()
    {
        var asset = GraphicsOptionsManager.Instance.CameraRenderAsset;
        // Technology 2 is FSR 1; switching to it writes its scale and sharpness to the render
        // asset, and with the filter off FSR the routine leaves renderScale alone.
        StandInGame.ChangeTechnology(2);

        Assert.Equal(0.7f, asset.renderScale, 4);
        Assert.True(asset.fsrOverrideSharpness);
        Assert.Equal(0.92f, asset.fsrSharpness, 4);

        asset.upscalingFilter = UpscalingFilterSelection.Auto;
        asset.renderScale = 1f;
        UpscalingRoutinePatch.Finished();
        Assert.Equal(1f, asset.renderScale);
    }

    [Fact]
    public void DlssGetsItsLevel()
    {
        StandInGame.ChangeTechnology(0);
        _game.Pick("DLAA");

        Assert.Equal(DLSS_Quality.DLAA, GraphicsOptionsManager.Instance.CameraDLSS.DLSSQuality);
    }

    [Fact]
    public void TheRoutineAppliesOnlyWithStateTrue()
    {
        var finished = UpscalingRoutinePatch.Finished;
        var runs = 0;
        // Counts runs of the end hook; the finally restores the hook and the switch for the tests
        // that follow.
        UpscalingRoutinePatch.Finished = () => runs++;
        try
        {
            StandInGame.Graphics.UpscalingEnabled = false;
            StandInGame.ApplyGraphicsOptions();
            Assert.Equal(0, runs);

            StandInGame.Graphics.UpscalingEnabled = true;
            StandInGame.ApplyGraphicsOptions();
            Assert.Equal(1, runs);
        }
        finally
        {
            UpscalingRoutinePatch.Finished = finished;
            StandInGame.Graphics.UpscalingEnabled = true;
        }
    }

    [Fact]
    public void ARunOfSliderMovesEndsInOneApplyAfterTheLastMove()
    {
        _fsr3.OnSetAdaptiveQuality(1f);
        foreach (var percent in new[] { 80, 70, 60 })
        {
            _game.Slider("Render Scale").SliderRef.value = percent;
            // Each 0.1 s step is shorter than the apply delay, so each move restarts the wait; the
            // one apply, after the last move, gives 100 / 60.
            Timing.Advance(0.1f);
            Assert.Equal(1f, _fsr3.ScaleFactor);
        }

        Timing.Advance(0.1f);

        Assert.Equal(100f / 60, _fsr3.ScaleFactor, 4);
    }

    [Fact]
    public void NothingIsWrittenWithUpscalingOffOrTheComponentDisabled()
    {
        _fsr3.OnSetAdaptiveQuality(1f);
        _game.Slider("Render Scale").SliderRef.value = 80;

        StandInGame.Graphics.UpscalingEnabled = false;
        Timing.Advance(1f);
        Assert.Equal(1f, _fsr3.ScaleFactor);

        StandInGame.Graphics.UpscalingEnabled = true;
        _fsr3.enabled = false;
        UpscalingRoutinePatch.Finished();
        Assert.Equal(1f, _fsr3.ScaleFactor);
        _fsr3.enabled = true;
    }
}
