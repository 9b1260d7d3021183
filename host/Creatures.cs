namespace GameHost
{
	/// <summary>Level contents: see Level.</summary>
	public static class Creatures
	{
		public static void Place(int world, int level)
		{
		}
	}
}
