/*
 * Holds a special basket's left and right variants. Each getter falls back to the other variant
 * when its own is unset.
 */
using System;
using UnityEngine;

[Serializable]
public class LeftRightBasket {
    [SerializeField] private GameObject _leftBasket;
    [SerializeField] private GameObject _rightBasket;

    public GameObject LeftBasket { get { return _leftBasket ? _leftBasket : _rightBasket; } }
    public GameObject RightBasket { get { return _rightBasket ? _rightBasket : _leftBasket; } }

}
