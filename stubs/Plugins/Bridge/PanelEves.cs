// Stand-in for the publisher's front-end bridge PanelEves: it shows or hides its more-games and web buttons
// and keeps which are shown.
using UnityEngine;

public class PanelEves : MonoBehaviour
{
	public static PanelEves instance;

	public bool moreGameShown = true;
	public bool gowebShown = true;

	private void Awake()
	{
		instance = this;
	}

	public void hideMoreGame()
	{
		moreGameShown = false;
	}

	public void showMoreGame()
	{
		moreGameShown = true;
	}

	public void hideGoweb()
	{
		gowebShown = false;
	}

	public void showGoweb()
	{
		gowebShown = true;
	}
}
