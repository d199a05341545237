// Stand-in for TextMeshPro's dropdown and text component: the entries, the picked one and its caption.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro;

public class TextMeshProUGUI : MonoBehaviour
{
    public string text { get; set; }
}

public class TMP_Dropdown : MonoBehaviour
{
    private int _value;

    public List<string> options { get; } = new();

    public UnityEvent<int> onValueChanged { get; } = new();

    /// <summary>What the closed dropdown shows: the picked entry, as of the last RefreshShownValue.</summary>
    public string caption { get; private set; }

    /// <summary>A new value raises onValueChanged, as a player's pick does.</summary>
    public int value
    {
        get => _value;
        set
        {
            if (_value == value) return;
            _value = value;
            RefreshShownValue();
            onValueChanged.Invoke(value);
        }
    }

    public void ClearOptions() => options.Clear();

    public void AddOptions(List<string> entries) => options.AddRange(entries);

    public void SetValueWithoutNotify(int input) => _value = input;

    public void RefreshShownValue() => caption = _value >= 0 && _value < options.Count ? options[_value] : "";
}
