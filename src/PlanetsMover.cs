/*
 * Each frame, moves the object against the camera's vertical motion by _percentage of it: if the
 * camera rises 2 at 0.5, the object drops 1 locally.
 */
using UnityEngine;

public class PlanetsMover : MonoBehaviour {

    [SerializeField]
    private Transform _camera;

    [SerializeField]
    private float _percentage;

    private float _prevY;

    private void Start() {
        _prevY = _camera.transform.position.y;
    }

    private void Update() {

        float dy = _camera.transform.position.y - _prevY;
        transform.localPosition = transform.localPosition - _percentage * dy * Vector3.up;

        _prevY = _camera.transform.position.y;
    }

}
