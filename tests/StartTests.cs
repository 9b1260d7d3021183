using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void PlayerStartsSwimsEatsFinishesAndFindsNextLevelOpenAfterRestart()
	{
		Boot();
		Run("frames 10");
		Assert.True(Host.Find("Headphones Splash").activeSelf);
		Assert.True(Host.Find("Panel Title").activeSelf);
		Seconds(7.5f);
		Assert.False(Host.Find("Headphones Splash").activeSelf);

		Run("click Panel Title/Play Button", "frames 2", "click Level 1-1/Shell", "frames 2");
		Assert.Equal(new[] { "LOADING SCENE" }, Host.LoadedScenes);
		Seconds(4f);
		Assert.Contains("w0_lvl_01", Host.LoadedScenes);

		GameObject squid = GameObject.FindWithTag("Player");
		Run("touch 1000 384");
		Seconds(1f);
		Assert.True(squid.transform.position.x > 2f);
		Seconds(13f);
		Run("lift");
		Assert.True(squid.GetComponent<SquidEat>().FoodLevel > 0f);
		Seconds(10f);
		Assert.True(Host.Find("Game UI(Clone)/Results").activeInHierarchy);

		Restart();
		Run("frames 10", "click Panel Title/Play Button", "frames 2");
		Assert.True(Host.Find("Level 1-2/Shell").GetComponent<UIButton>().enabled);
		Assert.False(Host.Find("Level 1-3/Shell").GetComponent<UIButton>().enabled);
	}
}
