/*
 * Plays a dissolve effect on a sprite. Dissolve swaps in the dissolve material, tints both edge
 * colours, and starts a coroutine that raises the shader level while growing the object. Reshape
 * restores the default material and unit scale.
 */
using System.Collections;
using UnityEngine;

public class Dissolver : MonoBehaviour {

    [SerializeField] private SpriteRenderer _renderer;
    [SerializeField] private Material _dissolve;
    [SerializeField] private Material _default;
    [SerializeField] private float _duration;
    [SerializeField] private float _scaleDelta;

    public float Duration { get { return _duration; } }

    public void Dissolve(Color color) {

        // Reading material after assigning it gives the renderer its own material instance, so the
        // colour and level changes stay off the shared asset.
        _renderer.material = _dissolve;
        _renderer.material.SetColor("_EdgeColour1", color);
        _renderer.material.SetColor("_EdgeColour2", color);

        StartCoroutine(DissolveCoroutine());
    }

    public void Reshape() {
        _renderer.material = _default;
        transform.localScale = Vector3.one;

    }

    /// <summary>
    /// Runs 16 steps, 0.03 s apart. Level goes 1/16, 2/16 … 1, and scale grows by _scaleDelta/16
    /// per step, so _scaleDelta 0.5 ends at local scale 1.5.
    /// </summary>
    private IEnumerator DissolveCoroutine() {
        int stepsCount = 16;

        float levelDelta = 1f / stepsCount;
        float level = levelDelta;
        float scaleDelta = _scaleDelta / stepsCount;
        float scale = scaleDelta;
        for (int i = 0; i < stepsCount; i++) {

            transform.localScale = (1 + scale) * Vector3.one;
            _renderer.material.SetFloat("_Level", level);
            level += levelDelta;
            scale += scaleDelta;
            yield return new WaitForSeconds(0.03f);

        }
    }

}
