/// <summary>
/// World indices beside MetaGame.currentWorld's play worlds (0 to MetaGame.WORLD_COUNT - 1).
/// </summary>
public static class Worlds
{
	/// <summary>
	/// The creature world follows the three play worlds.
	/// </summary>
	public const int Creatures = MetaGame.WORLD_COUNT;
}
