// Stand-in for Unity UI's Slider: a value, and the event a player's drag raises.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Slider : MonoBehaviour
{
    public class SliderEvent : UnityEvent<float>
    {
    }

    private float _value;

    public SliderEvent onValueChanged { get; set; } = new();

    /// <summary>A new value raises onValueChanged, as a player's drag does.</summary>
    public float value
    {
        get => _value;
        set
        {
            if (_value == value) return;
            _value = value;
            onValueChanged.Invoke(value);
        }
    }

    public void SetValueWithoutNotify(float input) => _value = input;
}
