namespace GameHost
{
	public static partial class Level
	{
		static partial void Place(int world, int level)
		{
		}
	}
}
