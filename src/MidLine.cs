/*
 * Mirrors the object's x position across zero once on Awake, keeping y and z.
 */
using UnityEngine;

public class MidLine : MonoBehaviour {
    private void Awake() {
        transform.position = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
    }
}
