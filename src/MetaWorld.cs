/// <summary>
/// One of the game's worlds, by its display name.
/// </summary>
public class MetaWorld
{
	public readonly string Name;

	public MetaWorld(string name)
	{
		Name = name;
	}
}
