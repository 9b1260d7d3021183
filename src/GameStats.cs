using UnityEngine;

/// <summary>
/// Sits on "Gameplay": times the level and, when the end trigger is reached, records the finished
/// level in MetaGame and saves it, so the next level unlocks and level select shows the result.
/// </summary>
public class GameStats : MonoBehaviour
{
	private float m_startTime;
	/// <summary>
	/// Negative until the level ends.
	/// </summary>
	private float m_endTime = -1f;

	void Start()
	{
		m_startTime = Time.time;
	}

	/// <summary>
	/// Seconds played since the level started, up to its end. Paused time doesn't count.
	/// </summary>
	public float GetLevelTime()
	{
		float endTime = m_endTime >= 0f ? m_endTime : Time.time;
		return endTime - m_startTime;
	}

	/// <summary>
	/// Records time, stars and finds: bubble when the squid never died, treasure when it found the
	/// treasure, fish when its best combo reached the level's target. Then marks the level complete,
	/// which unlocks the next one, and saves.
	/// </summary>
	public void EndLevel()
	{
		m_endTime = Time.time;

		SquidStats squidStats = FunGame.player.GetComponent<SquidStats>();
		SquidEat squidEat = FunGame.player.GetComponent<SquidEat>();

		// The special level has no results of its own in MetaGame; only its completion counts.
		if (MetaGame.currentLevel <= MetaGame.LEVELS_PER_WORLD[MetaGame.currentWorld])
		{
			// Whole seconds, at least 1, since a time of 0 means none is recorded.
			MetaGame.SetCurrentLevelTime(Mathf.Max(1, Mathf.FloorToInt(GetLevelTime() + 0.5f)));
			MetaGame.SetCurrentLevelStars(squidStats.Stars);
			MetaGame.SetCurrentLevelBubble(squidStats.Unharmed);
			MetaGame.SetCurrentLevelTreasure(squidStats.TreasureFound);
			MetaGame.SetCurrentLevelFish(FunGame.worldInfo != null && squidEat.BestCombo >= FunGame.worldInfo.TargetFishCombo);
		}

		MetaGame.SetCurrentLevelComplete();
		MetaGame.SaveCurrentResults();
	}
}
