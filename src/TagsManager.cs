/*
 * Collider tag strings matched in gameplay code; for example, Star checks Ball before reporting a
 * collection.
 */
using UnityEngine;

public class TagsManager 
{

    public const string Ball = "Ball";
    public const string Wall = "Wall";
    public const string ExtraWall = "ExtraWall";
    public const string Net = "Net";
    public const string Laser = "Laser";
    public const string GameOver = "GameOver";
    public const string AlienSpaceship = "Alien";
}
