/*
 * Concrete float UnityEvent subclass, so Unity can serialize it and show it in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class UnityFloatEvent : UnityEvent<float>
{
}
