/*
 * Keeps the camera's visible width fixed on screens narrower than defaultAspect by scaling the
 * orthographic size up. Otherwise it uses the set size as is. This runs on Awake, on every
 * OrthographicSize set, and in the editor during gizmo drawing.
 */
using UnityEngine;

public class FixedWidth : MonoBehaviour {

    [SerializeField] private Camera camera;
    [SerializeField] private float defaultAspect = 0.5f;
    [SerializeField] private float orthographicSize = 5f;

    public float OrthographicSize {
        get {
            return orthographicSize;
        }
        set {
            orthographicSize = value;
            Init();
        }
    }

    void Awake() {
        Init();
    }

    private void Init() {
        if (camera.aspect < defaultAspect) {
            // For example, size 5, defaultAspect 0.5 and aspect 0.45 give 5*0.5/0.45 ≈ 5.56.
            camera.orthographicSize = (orthographicSize * defaultAspect) / camera.aspect;
        }
        else {
            camera.orthographicSize = orthographicSize;
        }
    }

    void OnDrawGizmos() {
        if (!camera) {
            return;
        }
        if (camera.aspect <= defaultAspect) {
            camera.orthographicSize = (orthographicSize * defaultAspect) / camera.aspect;
        }
        else {
            camera.orthographicSize = orthographicSize;
        }
    }

    public float GetSizeOf(float size) {
        // Applies the ratio without the aspect check, so on wider screens it returns a smaller
        // size.
        return (size * defaultAspect) / camera.aspect;
    }
}
