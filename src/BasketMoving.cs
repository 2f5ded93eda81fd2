/*
 * Moves a special basket back and forth along one axis around its start position, and sizes the
 * spawned dotted object to match the travel distance. Distance and speed are read from their
 * ranges once, in Start.
 */
using System;
using UnityEngine;

public class BasketMoving : BasketSpecial
{
    [SerializeField]
    BasketMovingDirection _direction;
    [SerializeField]
    Range _distanceRange, _speedRange;

    SpriteRenderer _dotsRenderer;

    float _distance, _speed, _time;
    Vector3 _startPosition;

    protected override void Start()
    {
        base.Start();
        _startPosition = transform.position;
        _distance = _distanceRange.Value;
        _speed = _speedRange.Value;
        _dotsRenderer = _myObject.GetComponent<SpriteRenderer>();
        _dotsRenderer.size = _direction == BasketMovingDirection.horizontal ? new Vector2(_distance, _dotsRenderer.size.y) : new Vector2(_dotsRenderer.size.y, _distance);
    }

    void Update()
    {
        // The offset is distance * sin(time * speed) / 2, so with a distance of 4 the basket
        // swings between -2 and +2 around its start.
        transform.position = _startPosition + _distance*Mathf.Sin(_time*_speed)/2 * (_direction == BasketMovingDirection.horizontal ? Vector3.right : Vector3.up);
        _time += Time.deltaTime;
    }
   
}
