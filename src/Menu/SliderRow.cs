/*
 * Clones a settings row and strips its localization components, so its label keeps the text set
 * here. It then wraps the row's UISlider. Configure sets the range and a single move handler. Show
 * writes a value silently and redraws the label, while a real move redraws the label through
 * Format and then forwards the integer.
 */
using System;
using UnityEngine;

namespace MoreUpscalingSettings.Menu;

/// <summary>
/// One labelled slider row, cloned from the Video panel's own
/// HarperSettingsOption so it wears the game's font, frame and slider art.
/// </summary>
internal sealed class SliderRow
{
    // The localised rows carry a component that resets the label to its
    // locale key on every language change.
    private const string LocalizeTypeName = "Localize";

    private readonly UISlider _slider;

    public HarperSettingsOption Row { get; }

    /// <summary>How the slider's value reads on its label.</summary>
    public Func<int, string> Format { get; set; } = value => value.ToString();

    private SliderRow(HarperSettingsOption row)
    {
        Row = row;
        // Passing true includes inactive children, so the slider is found even while the row is
        // hidden.
        _slider = row.GetComponentInChildren<UISlider>(true);
    }

    /// <summary>Clone a labelled row from the template and hang it under parent.</summary>
    public static SliderRow Clone(HarperSettingsOption template, Transform parent, string name)
    {
        var row = UnityEngine.Object.Instantiate(template, parent);
        row.name = "MoreUpscalingSettings " + name;

        // DestroyImmediate removes the components at once, where Destroy would wait for the end of
        // the frame. That way the label text set next is not reset by them.
        RemoveLocalization(row.gameObject);

        row.Label.text = name;

        return new SliderRow(row);
    }

    public void Configure(int min, int max, Action<int> onMoved)
    {
        _slider.SetSliderProperties(min, max, true, 1f);

        // Replacing the whole event rather than removing one listener keeps
        // it free of the listeners the game wired to the clone's template.
        _slider.SliderRef.onValueChanged = new UnityEngine.UI.Slider.SliderEvent();
        // The float value is truncated to an int before it reaches the label and the callback.
        _slider.SliderRef.onValueChanged.AddListener(value => OnMoved((int)value, onMoved));
    }

    /// <summary>Show a value without firing the move callback back at it.</summary>
    public void Show(int value)
    {
        // The controller redraws from state without re-entering onMoved and saving again.
        _slider.SliderRef.SetValueWithoutNotify(value);
        _slider.SetSliderLabel(Format(value));
    }

    private void OnMoved(int value, Action<int> onMoved)
    {
        _slider.SetSliderLabel(Format(value));
        onMoved(value);
    }

    private static void RemoveLocalization(GameObject root)
    {
        foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // Matching is by simple type name, so a component called Localize in any namespace is
            // removed.
            if (behaviour.GetType().Name != LocalizeTypeName) continue;

            UnityEngine.Object.DestroyImmediate(behaviour);
        }
    }
}
