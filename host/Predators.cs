namespace GameHost
{
	/// <summary>Level contents: see Level.</summary>
	public static class Predators
	{
		public static void Place(int world, int level)
		{
		}
	}
}
