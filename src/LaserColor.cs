/*
 * Exposes an inspector-set color as the read-only property Value.
 */
using UnityEngine;

public class LaserColor : MonoBehaviour
{
    [SerializeField]
    private Color _color;

    public Color Value { get { return _color; } }
}
