/*
 * Tracks a player's star count and unlocked ball skins, and records changes to them as operations
 * stored through PlayerData. InitLocal or CacheAll takes a snapshot of the local state, and
 * CacheChanges appends only what changed since that snapshot. UpdateFromCache replays the stored
 * operations onto the snapshot, and DeleteCache clears them.
 */
using System.Collections.Generic;

[System.Serializable]
public class UserData
{
	public int Stars;
	public List<int> Balls;

	public UserData()
	{
	}

	public void InitLocal()
	{
		Stars = StarLord.StarsCountLocal;
		Balls = BallSkinCustomizer.GetCurrentUnlockedBalls();
	}

	/// <summary>
	/// Balls must be set first, for example by InitLocal, because the constructor leaves it null.
	/// For stars, a snapshot of 10 and a local count of 13 appends 3, and an unchanged count
	/// appends nothing. For balls, only newly present IDs are appended.
	/// </summary>
	public void CacheChanges()
	{
		int	currentStars = StarLord.StarsCountLocal;
		List<int> currentBalls = BallSkinCustomizer.GetCurrentUnlockedBalls();
		if (currentStars != Stars)
		{
			PlayerData.AddInt(PlayerPrefsKeys.StarsOperation, currentStars - Stars);
		}
		for (int i = 0; i < currentBalls.Count; ++i)
		{
			if (!Balls.Contains(currentBalls[i]))
			{
				PlayerData.AddInt(PlayerPrefsKeys.BallUnlockOperation, currentBalls[i]);
			}
		}
		Stars = currentStars;
		Balls = currentBalls;

		PrintCache();
	}

	public void DeleteCache()
	{
		PlayerData.DeleteArray(PlayerPrefsKeys.StarsOperation);
		PlayerData.DeleteArray(PlayerPrefsKeys.BallUnlockOperation);
	}

	/// <summary>
	/// Each star entry is added to Stars as a delta, and each ball entry is appended as is. Returns
	/// true when either list held at least one entry.
	/// </summary>
	public bool UpdateFromCache()
	{
		int[] cachedStars = PlayerData.GetIntArray(PlayerPrefsKeys.StarsOperation);
		int[] cachedSkins = PlayerData.GetIntArray(PlayerPrefsKeys.BallUnlockOperation);
		for (int i = 0; i < cachedStars.Length; ++i)
		{
			Stars += cachedStars[i];
		}
		for (int i = 0; i < cachedSkins.Length; ++i)
		{
			Balls.Add(cachedSkins[i]);
		}
		PrintCache();
		return cachedStars.Length > 0 || cachedSkins.Length > 0;
	}

	public void CacheAll()
	{
		int currentStars = StarLord.StarsCountLocal;
		List<int> currentBalls = BallSkinCustomizer.GetCurrentUnlockedBalls();
		PlayerData.AddInt(PlayerPrefsKeys.StarsOperation, currentStars);
		for (int i = 0; i < currentBalls.Count; ++i)
		{
			PlayerData.AddInt(PlayerPrefsKeys.BallUnlockOperation, currentBalls[i]);
		}
		Stars = currentStars;
		Balls = currentBalls;

		PrintCache();
	}

	void PrintCache()
	{
		int[] cachedStars = PlayerData.GetIntArray(PlayerPrefsKeys.StarsOperation);
		int[] cachedSkins = PlayerData.GetIntArray(PlayerPrefsKeys.BallUnlockOperation);
		string result = "stars: ";
		for (int i = 0; i < cachedStars.Length; ++i)
		{
			result += cachedStars[i].ToString() + ", ";
		}
		result += "balls: ";
		for (int i = 0; i < cachedSkins.Length; ++i)
		{
			result += cachedSkins[i] + ", ";
		}
	}

	/// <summary>
	/// Sums the stars and merges the balls: all of data1's IDs in order, then each data2 ID not
	/// already present, so [1,2] + [2,3] gives [1,2,3].
	/// </summary>
	public static UserData operator + (UserData data1, UserData data2)
	{
		UserData result = new UserData();
		result.Stars = data1.Stars + data2.Stars;
		result.Balls = new List<int>();
		foreach (var ball in data1.Balls)
		{
			result.Balls.Add(ball);
		}
		foreach (var ball in data2.Balls)
		{
			if (!result.Balls.Contains(ball))
			{
				result.Balls.Add(ball);
			}
		}
		return result;
	}
}
