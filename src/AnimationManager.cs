/*
 * String names of the Animator triggers and parameters used across the game, so toggles, stars and
 * store tiles all use the same spelling.
 */
using UnityEngine;

public class AnimationManager
{
    public const string TriggerBallHitCircle = "hit";
    public const string TriggerToggle = "On";
    public const string CatchSmall = "throwBallSmall";
    public const string CatchPerfect = "throwBallPerfect";
    public const string CollectStar = "collect";
    public const string SelectStoreBall = "select";
    public const string CometAnimNum = "anim";
}
