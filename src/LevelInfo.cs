/// <summary>
/// Holds one level's saved progress: best time, star count and three collected-item flags.
/// </summary>
public class LevelInfo
{
	public int time;
	public int stars;
	public bool treasure;
	public bool bubble;
	public bool fish;
}
