/// <summary>
/// Holds a player's rank, high score and Facebook ID, set only in the constructor.
/// </summary>
public class User
{
    public User(uint rank, uint highScore, string facebookId)
    {
        Rank = rank;
        HighScore = highScore;
        FacebookId = facebookId;
    }

    public uint Rank { get; private set; }
    public string FacebookId { get; private set; }
    public uint HighScore { get; private set; }
}
