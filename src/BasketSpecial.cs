/*
 * Base for special basket behaviours. It instantiates a companion object from a prefab, places it
 * at a local spawn point in Start, destroys it together with the component, and draws that point
 * as a gizmo. Subclasses that override Start must call base.Start.
 */
using UnityEngine;

public abstract class BasketSpecial : MonoBehaviour {
    [SerializeField]
    GameObject _myObjectPrefab;
    [SerializeField]
    Vector3 _spawnPosition;

    protected GameObject _myObject;
    private void Awake()
    {
      _myObject = Instantiate(_myObjectPrefab);
    }
    protected virtual void Start () {
        _myObject.transform.position = transform.TransformPoint(_spawnPosition);
    }
    public void OnDestroy()
    {
        Destroy(_myObject);
    }
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.TransformPoint(_spawnPosition), 0.2f);
    }
}
