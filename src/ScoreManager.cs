/*
 * Tracks the running score of the current level attempt and turns it into lasting rewards when the
 * level ends. AddScore raises onPointGained for each positive gain, and ConcludeScore converts the
 * score into coins, records it in player data and saves.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;

    public OnPointGained onPointGained = delegate { };

    public int currentScore { get; private set; }

    public delegate void OnPointGained(int point);

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Add score to game.
    /// </summary>
    /// <param name="point"></param>
    public void AddScore(int point = 1)
    {
        // Zero or negative gains are ignored and raise no event.
        if (point <= 0)
            return;

        currentScore += point;
        onPointGained(point);
    }

    /// <summary>
    /// Conclude level and attribute player score registers.
    /// </summary>
    public void ConcludeScore()
    {
        // Apply coins earned by score.
        PlayerDataManager.instance.AddCoinsByScore(currentScore);

        // Apply coins earned by star,
        int earnedStars = GameManager.instance.GetStarCount(GameManager.instance.currentLevel, currentScore);
        int recordStars = GameManager.instance.GetStarCount(GameManager.instance.currentLevel);
        // Only stars beyond the stored record pay out: earning 3 against a record of 1 gives 2
        // stars, so 20 coins; earning 1 against 3 gives 0. The record is read before RegisterScore
        // so it reflects earlier runs.
        int starDiff = Mathf.Max(earnedStars - recordStars, 0);
        PlayerDataManager.instance.AddCoinsByStar(starDiff);

        // Apply record on player level records.
        PlayerDataManager.instance.RegisterScore(GameManager.instance.currentLevel, currentScore);

        // Save data.
        if( !GameManager.instance.debugging )
            PlayerDataManager.instance.SaveData();
    }

    /// <summary>
    /// Set score to a value.
    /// </summary>
    /// <param name="newScore"></param>
    public void SetScore(int newScore)
    {
        // Unlike AddScore, this accepts any value and raises no onPointGained event.
        currentScore = newScore;
    }
}
