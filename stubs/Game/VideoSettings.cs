// Stand-in for the game's Video settings: the panel's controls, their categories and rows, and how the game
// shows, reads, stores and applies its options when one of them changes.
using System.Runtime.CompilerServices;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HoldfastGame
{
    public enum OptionsCollectionToNotify
    {
        Video,
    }

    public class HarperVideoSettings : MonoBehaviour
    {
        /// <summary>The dropdown in the Upscaling row.</summary>
        public TMP_Dropdown Upscale;

        /// <summary>The slider in the FPS limiter row.</summary>
        public UISlider FPSLimiter;

        public HarperOptionsCategory[] Categories;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HookUIElementsEvents()
        {
            Upscale.onValueChanged.AddListener(_ => HandleUIOptionValueChanged(OptionsCollectionToNotify.Video));
            FPSLimiter.SliderRef.onValueChanged.AddListener(_ => HandleUIOptionValueChanged(OptionsCollectionToNotify.Video));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PopulateUIElements(GameOptionsCollection gameOptions)
        {
            Upscale.ClearOptions();
            Upscale.AddOptions([ScriptLocalization.Options_Values.Quality, ScriptLocalization.Options_Values.Balanced,
                ScriptLocalization.Options_Values.Performance, ScriptLocalization.Options_Values.UltraPerformance]);
            Upscale.SetValueWithoutNotify(gameOptions.GraphicsOptions.upscale);
            Upscale.RefreshShownValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadOptions(ref GraphicsOptionsCollection graphicsOptionsCollection)
        {
            graphicsOptionsCollection.upscale = Upscale.value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void HandleUIOptionValueChanged(OptionsCollectionToNotify optionsCollectionToNotify)
        {
            var gameOptions = GameOptionsCollectionManager.Instance.GameOptions;
            var graphics = gameOptions.GraphicsOptions.Copy();
            ReadOptions(ref graphics);
            gameOptions.GraphicsOptions = graphics;

            StandInGame.ShowOptions();
            StandInGame.ApplyGraphicsOptions();
        }
    }

    public class HarperOptionsCategory : MonoBehaviour
    {
        public HarperSettingsOption[] Options { get; set; }

        /// <summary>Shows and hides the game's own options by its rules; the stand-in has none, so every row stays as it is.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FilterOptions()
        {
        }
    }
}

/// <summary>One row of a settings category.</summary>
public class HarperSettingsOption : MonoBehaviour
{
    public TextMeshProUGUI Label => GetComponentInChildren<TextMeshProUGUI>(true);

    public void SetEnabled(bool value) => gameObject.SetActive(value);
}

/// <summary>The game's slider control: a Slider with its range and the label that shows its value.</summary>
public class UISlider : MonoBehaviour
{
    public Slider SliderRef => GetComponentInChildren<Slider>(true);

    public (float Min, float Max) Range { get; private set; }

    public string SliderLabel { get; private set; }

    public void SetSliderProperties(float min, float max, bool wholeNumbers, float step) => Range = (min, max);

    public void SetSliderLabel(string label) => SliderLabel = label;
}
