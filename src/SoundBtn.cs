/*
 * Keeps a button's icon in step with the global sound setting. Start paints the current state,
 * subscribes to SoundManager's toggle event, and routes clicks to ToggleSound, which fires that
 * event back here.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundBtn : MonoBehaviour
{
    [SerializeField]
    private Image _soundImg;
    [SerializeField]
    private Sprite _soundOn, _soundOff;
    [SerializeField]
    private Button _btn;
    // Start is called before the first frame update
    void Start()
    {
        OnSoundChanged(SoundManager.Instance.IsSoundOn);
        SoundManager.Instance.OnSoundToggled.AddListener((isOn) => OnSoundChanged(isOn));
        _btn.onClick.AddListener(()=>SoundManager.Instance.ToggleSound());
    }

    private void OnSoundChanged(bool isSoundOn)
    {
        // While sound is on, the off sprite is shown, so the icon shows the state a click would
        // switch to.
        if (isSoundOn)
        {
            _soundImg.sprite = _soundOff;
        }
        else
        {
            _soundImg.sprite = _soundOn;
        }
    }
}
