/*
 * Plays one run from boot to the end of level 1-1. It then restarts and checks that only level 1-2
 * has opened.
 */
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
		// The first food, made inedible and edible again, is eaten as any other: 0.8 s on the tentacle, then gone.
		FunEdible food = Host.Find("Food 1").GetComponent<FunEdible>();
		food.MakeInedible();
		food.MakeEdible();
		Run("touch 1000 384");
		int held = 0;
		// Steps one frame at a time until the eaten food is destroyed, which Unity's == reports as
		// null. Each frame it counts whether the food was marked eaten.
		for (; food != null; Host.Step())
			held += food.IsEaten ? 1 : 0;
		// The count times the frame length is the time on the tentacle; for example, 48 frames at
		// 1/60 s is 0.8 s.
		Assert.InRange(held * Host.FrameTime, 0.75f, 0.9f);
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
