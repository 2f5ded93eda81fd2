/*
 * A serializable min/max pair. Value draws a fresh random float between them on every read.
 */
using System;
using UnityEngine;

[Serializable]
public class Range {
    [SerializeField] private float _min;
    [SerializeField] private float _max;

    public float Value { get { return UnityEngine.Random.Range(_min, _max); } }
    public float Min { get { return _min; } }
    public float Max { get { return _max; } }
}
