namespace GameHost
{
	public static partial class Level
	{
		/// <summary>Each part of the level beyond the squid's own path has its own file.</summary>
		static partial void Place(int world, int level)
		{
			Creatures.Place(world, level);
			TwoModes.Place(world, level);
			Predators.Place(world, level);
			Currents.Place(world, level);
			Items.Place(world, level);
			Extras.Place(world, level);
			Keys.Place(world, level);
			Scenery.Place(world, level);
		}
	}
}
