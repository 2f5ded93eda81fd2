using UnityEngine;
using TMPro;

public class GlowAnimator : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private Range _glow;
    [SerializeField] private float _glowSpeed;

    float t;
    bool _animating = true;
    
    public void StartAnimation()
    {
        _animating = true;
    }
    
    void Update()
    {
        if (_animating)
        {
            // (1 - Cos) / 2 runs from 0 to 1 and back, so glow swings between Min and Max, e.g. Min
            // 0.2, Max 0.6 gives 0.2 to 0.6.
            float glow = _glow.Min + (_glow.Max - _glow.Min) * (1 - Mathf.Cos(t * _glowSpeed)) / 2;
            print(glow);
            _text.fontMaterial.SetFloat(ShaderUtilities.ID_GlowPower, glow);
            t += Time.deltaTime;
        }
    }

    private void OnDisable()
    {
        _animating = false;
        // Resetting t restarts the pulse at Min when re-enabled.
        t = 0;
    }
}
