/*
 * Key strings under which PlayerData stores saved values. SoundManager reads and writes the Sound
 * key, StarLord the StarsCount key, and SpecialToggle uses its own inspector-set key.
 */
using UnityEngine;

public class PlayerPrefsKeys
{

    public const string StarsCount = "stars_count";
    public const string CurrentSkinNum = "current_skin";
    public const string IsUnlockedSkinArray = "is_unlocked_array";
    public const string IsRetry = "retry";
    public const string StarsOperation = "stars";
    public const string BallUnlockOperation = "unlock_ball";
    public const string IsRemoveAdsPurchased = "isRemoveAdsPurchased";
    public const string Highscore = "highscore";
    public const string Sound = "sound";
}
