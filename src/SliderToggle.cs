/*
 * A UI switch that flips its state on each pointer click, slides a knob to the right or left edge
 * of its own rect, and raises a serialized bool event with the new value. The IsOn setter reads
 * the RectTransform cached in Start, so it relies on Start having already run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SliderToggle : MonoBehaviour, IPointerClickHandler
{
    public bool IsOn
    {
        get { return _isOn; }

        set
        {
            if (value)
            {
                // The knob goes to half the width, keeping its y. For example, a sizeDelta.x of
                // 200 gives x = 100 when on and -100 when off.
                _knob.anchoredPosition = new Vector2(_myRectTransform.sizeDelta.x / 2f, _knob.anchoredPosition.y);
            }
            else
            {
                _knob.anchoredPosition = new Vector2(-_myRectTransform.sizeDelta.x / 2f, _knob.anchoredPosition.y);
            }
            _isOn = value;

            // Fires even when the value is unchanged, and only after _isOn is stored, so a
            // listener that reads IsOn sees the new state.
            _onValueChanged.Invoke(value);
        }
    }

    [SerializeField]
    private RectTransform _knob;
    [SerializeField]
    [Space(20)]
    private OnValueChangedEvent _onValueChanged;


    private RectTransform _myRectTransform;
    private bool _isOn;

    // Start is called before the first frame update
    void Start()
    {
        _myRectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Toggle();
    }

    private void Toggle()
    {
        IsOn = !IsOn;
    }
}

[System.Serializable]
public class OnValueChangedEvent : UnityEvent<bool> { }
