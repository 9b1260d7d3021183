using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	[Fact]
	public void FinishedLevelIsSavedAndReadBackAfterRestart()
	{
		MetaGame.Init();
		MetaGame.currentWorld = 0;
		MetaGame.currentLevel = 2;
		MetaGame.SetCurrentLevelTime(95);
		MetaGame.SetCurrentLevelStars(2);
		MetaGame.SetCurrentLevelComplete();
		MetaGame.SaveCurrentResults();

		Host.Reset(System.IO.Path.Combine(saveFolder, "PlayerPrefs.txt"));
		MetaGame.Init();

		Assert.Equal(95, MetaGame.LevelData[1].time);
		Assert.Equal(2, MetaGame.LevelData[1].stars);
		Assert.True(MetaGame.IsLevelUnlocked(2));
		Assert.False(MetaGame.IsLevelUnlocked(3));
	}
}
