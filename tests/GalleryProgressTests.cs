using UnityEngine;
using Xunit;

public class GalleryProgressTests : GameTest
{
	[Fact]
	public void FoundCreatureIsKeptAfterRestart()
	{
		var gallery = new GalleryTracker();
		gallery.InteractWithItem("w1_Hypno", false);
		gallery.WriteToStorage();

		Host.Reset(System.IO.Path.Combine(saveFolder, "PlayerPrefs.txt"));
		var reloaded = new GalleryTracker();

		Assert.True(reloaded.HasFoundItem("w1_Hypno"));
		Assert.False(reloaded.HasFoundItem("w1_Camo"));
		Assert.Equal(2, reloaded.GetNonTreasureCount());
	}
}
