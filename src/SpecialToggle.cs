/*
 * A click toggle whose state is saved in PlayerData as 1 or 0 under a per-instance inspector key
 * and mirrored to an Animator bool. Awake restores the saved state. Each click flips it, saves it,
 * and then raises the serialized event.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpecialToggle : MonoBehaviour, IPointerClickHandler
{

    public bool IsOn
    {
        get { return _isOn; }

        set
        {
            _isOn = value;
            PlayerData.SetInt(_name, value ? 1 : 0);
            _anim.SetBool(AnimationManager.TriggerToggle, value);
        }
    }

    private void Awake()
    {
        // Any stored value above zero counts as on.
        IsOn = PlayerData.GetInt(_name) > 0;
    }

    [SerializeField]
    private string _name;
    [SerializeField]
    private Animator _anim;

    private bool _isOn;

    [SerializeField]
    private OnValueChanged _onValueChanged;

    public void OnPointerClick(PointerEventData eventData)
    {
        Toggle();
    }

    private void Toggle()
    {
        IsOn = !IsOn;
        // The event is raised only here, on clicks, and not by the restore in Awake.
        _onValueChanged.Invoke(_isOn);
    }
}

[System.Serializable]
public class OnValueChanged : UnityEngine.Events.UnityEvent<bool> { }
