using System;
using System.Collections;
using UnityEngine;
using Squid.Loading;

/// <summary>
/// The in-level flow, on the object "GameFlow" of the "Game UI" prefab: pausing and resuming, the
/// dialogs, and where the player goes after the results (next level, replay or the menu).
/// </summary>
public class GameFlow : MonoBehaviour
{
	/// <summary>
	/// Seconds of real time PausePanel takes to slide.
	/// </summary>
	private const float SLIDE_TIME = 0.25f;

	public GameObject tutorialRoot;
	public GenericDialog dialog;
	public GenericDialog unlockDialog;

	/// <summary>
	/// Empty default handlers let the events be raised without a null check.
	/// </summary>
	public event Action OnPaused = () => { };
	public event Action OnResumed = () => { };

	private float m_timeScaleBeforePause = 1f;

	/// <summary>
	/// The dialog's yes restarts the level.
	/// </summary>
	public void RegisterDialogue(DialogueTracker dialogue)
	{
		dialogue.SetYesCallback(Replay);
	}

	/// <summary>
	/// Stops time and slides the pause panel in.
	/// </summary>
	public void Pause()
	{
		if (FunGame.isPaused)
		{
			return;
		}

		FunGame.isPaused = true;
		m_timeScaleBeforePause = Time.timeScale;
		Time.timeScale = 0f;

		PausePanel.instance.SlideIn();

		OnPaused();
	}

	/// <summary>
	/// Slides the pause panel out; time runs again once it is out.
	/// </summary>
	public void Resume()
	{
		if (!FunGame.isPaused)
		{
			return;
		}

		PausePanel.instance.SlideOut();

		StopCoroutine("ResumeAfterSlide");
		StartCoroutine("ResumeAfterSlide");
	}

	private IEnumerator ResumeAfterSlide()
	{
		// Time is stopped, so the wait is on real time.
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startTime + SLIDE_TIME)
		{
			yield return null;
		}

		Time.timeScale = m_timeScaleBeforePause;
		FunGame.isPaused = false;

		OnResumed();
	}

	/// <summary>
	/// On to the next level, or to the credits after the last. The purchase gate of level select
	/// holds: a level that isn't free shows the unlock purchase and nothing is loaded.
	/// </summary>
	public void NextLevel()
	{
		int world = MetaGame.currentWorld;
		int level = MetaGame.currentLevel;

		// Creating it moves MetaGame on to the next level.
		LoadScene nextLevel = new LoadScene.NextLevel();

		if (!MetaGame.InCreditsBecauseGameIsOver && !IsLevelFree(MetaGame.currentWorld + 1, MetaGame.currentLevel))
		{
			// Stays on the finished level.
			MetaGame.currentWorld = world;
			MetaGame.currentLevel = level;

			Unlock_buyDialog.instance.showUnlockbuyDialog();
			//adjust flap panel
			PanleFlapControl.instance.showFlap();
			return;
		}

		Load(nextLevel);
		Bt_Interface.instance.isvideoOK = false;
	}

	/// <summary>
	/// Plays the current level again.
	/// </summary>
	public void Replay()
	{
		Load(new LoadScene.CurrentLevel());
	}

	/// <summary>
	/// Back to the front end, straight to level select.
	/// </summary>
	public void Menu()
	{
		FunGame.SkipToLevelSelect = true;
		Load(new LoadScene.FE(FunGame.isWinScreen));
	}

	/// <summary>
	/// The purchase gate of LevelSelect.Click, world counted from 1: world 1 levels 1 to 8, level 10,
	/// a stored "threebuy" of 1, or a pending video reward.
	/// </summary>
	private bool IsLevelFree(int world, int level)
	{
		return (world == 1 && level <= 8) || PlayerPrefs.GetInt("threebuy", 0) == 1 || Bt_Interface.instance.isvideoOK || level == 10;
	}

	/// <summary>
	/// Time runs again in the scene loaded next.
	/// </summary>
	private void Load(LoadScene scene)
	{
		Time.timeScale = 1f;
		FunGame.isPaused = false;

		GameObject.Find("Game").GetComponent<LevelLoader>().Load(scene);
	}
}
