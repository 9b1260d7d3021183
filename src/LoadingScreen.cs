/*
 * Chooses and shows what appears while a level loads. The inspector holds one WorldLoadingData per
 * slot in Worlds, each with default background and picture renderers plus per-level overrides.
 * Whenever the component is enabled, UpdateLoading first hides every configured background and
 * picture. It then maps MetaGame's current world and level to a slot and level number, asks that
 * slot for merged LoadingData, and switches on the chosen renderers. If the merged data names an
 * image that Resources can load, the tutorial image and its loading text are shown; otherwise only
 * the text without an image is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debug = FenvaVel.Debug;
using Squid.Loading;
using UnityEngine;

/// <summary>
/// Controls the loading background, picture, text and image shown while loading a level.
/// </summary>
[AddComponentMenu("UI/Loading Screen")]
public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// Each value is a distinct bit so they combine, e.g. Text | Image = 12, and each set bit makes
	/// GetLevel take that field from the override instead of the world default.
	/// </summary>
	[Flags]
	public enum OverrideField
	{
		Background = 1,
		Picture = 2,
		Text = 4,
		Image = 8,
		Loading = 16
	}

	[Serializable]
	public class CommonLoadingData
	{
		public Renderer Background;
		public Renderer Picture;

		public override string ToString()
		{
			return string.Format(
				"Background({0}) Picture({1})",
				Background != null ? Background.name : "None",
				Picture != null ? Picture.name : "None"
				);
		}
	}
	
	[Serializable]
	public class LoadingData : CommonLoadingData
	{
		public string Text = string.Empty;
		/// <summary>
		/// Resource name looked up under Loading/; empty means no tutorial image.
		/// </summary>
		public string Image = string.Empty;
		/// <summary>
		/// Localization ID for the loading text; empty falls back to COMMON_Loading_Loading in
		/// UpdateLoading.
		/// </summary>
		public string Loading = string.Empty;
		
		public LoadingData()
		{
		}
		
		/// <summary>
		/// Copies only the renderers, so Text, Image and Loading stay empty unless an override
		/// supplies them.
		/// </summary>
		public LoadingData(CommonLoadingData ld)
		{
			Background = ld.Background;
			Picture = ld.Picture;
		}
		
		public override string ToString()
		{
			return base.ToString() + string.Format(" Text({0}) Image({1})", Text, Image);
		}
	}
	
	[Serializable]
	public class LevelLoadingData : LoadingData
	{
		public OverrideField Fields;
		public int Level = 1;
		/// <summary>
		/// Matched as a bit mask against the requested occasion in GetLevel.
		/// </summary>
		public Occasion When = Occasion.In;
	}

	[Serializable]
	public class WorldLoadingData
	{
		public CommonLoadingData Default = new CommonLoadingData();
		public List<LevelLoadingData> Overrides = new List<LevelLoadingData>();

		/// <summary>
		/// Yields the default background and then each override's non-null one; the same renderer
		/// can appear more than once, which UpdateLoading collapses with a HashSet.
		/// </summary>
		public IEnumerable<Renderer> Backgrounds
		{
			get
			{
				if (Default.Background != null)
					yield return Default.Background;

				foreach (var levelOverride in Overrides)
				{
					if (levelOverride.Background != null)
						yield return levelOverride.Background;
				}
			}
		}
		
		public IEnumerable<Renderer> Pictures
		{
			get
			{
				if (Default.Picture != null)
					yield return Default.Picture;

				foreach (var levelOverride in Overrides)
				{
					if (levelOverride.Picture != null)
						yield return levelOverride.Picture;
				}
			}
		}

		/// <summary>
		/// Starts from the default renderers and copies over only the fields flagged in the
		/// matching override's Fields. Example: an override for level 2 with Fields = Picture |
		/// Text keeps the default background, swaps in its picture and sets its text, while Image
		/// and Loading stay empty.
		/// </summary>
		public LoadingData GetLevel(int level, Occasion when)
		{
			var loadingData = new LoadingData(Default);

			// An override matches when its Level equals level and its When shares a bit with when;
			// SingleOrDefault returns null when none match and throws InvalidOperationException
			// when more than one does.
			var best = Overrides.SingleOrDefault(lld => lld.Level == level && ((lld.When & when) != 0));

			if (best != null)
			{
				if ((best.Fields & OverrideField.Background) == OverrideField.Background)
				{
					loadingData.Background = best.Background;
				}
				
				if ((best.Fields & OverrideField.Picture) == OverrideField.Picture)
				{
					loadingData.Picture = best.Picture;
				}
				
				if ((best.Fields & OverrideField.Text) == OverrideField.Text)
				{
					loadingData.Text = best.Text;
				}
				
				if ((best.Fields & OverrideField.Image) == OverrideField.Image)
				{
					loadingData.Image = best.Image;
				}
				
				if ((best.Fields & OverrideField.Loading) == OverrideField.Loading)
				{
					loadingData.Loading = best.Loading;
				}
			}

			return loadingData;
		}

	}

	/// <summary>
	/// Slot 0 serves only the first level of world 0; slots 1 to 3 follow the worlds, see
	/// WorldIndex.
	/// </summary>
	private const int NumWorlds = 4;
	
	public List<WorldLoadingData> Worlds = new List<WorldLoadingData>(NumWorlds);
	
	private SpriteText loadingText = null;
	private SpriteText loadingTextNoImage = null;
	private SpriteText tutorialText = null;
	private Renderer tutorialImage = null;

	/// <summary>
	/// World 0 at level 0 or 1 uses slot 0, every other level uses world + 1, e.g. world 2 gives
	/// slot 3.
	/// </summary>
	private int WorldIndex
	{
		get { return MetaGame.currentWorld == 0 && MetaGame.currentLevel <= 1 ? 0 : MetaGame.currentWorld + 1; }
	}

	/// <summary>
	/// In world 0 levels past the first are shifted down by one, so level 1 gives 1 and level 3
	/// gives 2; other worlds pass the level through unchanged.
	/// </summary>
	private int LevelIndex
	{
		get
		{
			if (MetaGame.currentWorld == 0)
			{
				return MetaGame.currentLevel <= 1 ? 1 : MetaGame.currentLevel - 1;
			}
			return MetaGame.currentLevel;
		}
	}

	/// <summary>
	/// Unity calls this when the component is added or reset in the editor; it refills Worlds with
	/// NumWorlds empty slots, discarding any existing configuration.
	/// </summary>
	private void Reset()
	{
		Worlds.Clear();
		for (var i = 0; i < NumWorlds; i++)
		{
			Worlds.Add(new WorldLoadingData());
		}
	}
	
	/// <summary>
	/// Caches the child components by name; a missing child trips the assert and leaves its field
	/// null, and UpdateLoading's null checks then skip it.
	/// </summary>
	private void Awake()
	{
		var loadingTextTransform = this.transform.Find("Loading Text");
		Debug.Assert(loadingTextTransform != null, () => "Failed to find 'Loading Text'!");

		if (loadingTextTransform != null)
		{
			loadingText = loadingTextTransform.GetComponent<SpriteText>();
		}

		var loadingTextNoImageTransform = this.transform.Find("Loading Text No Image");
		Debug.Assert(loadingTextNoImageTransform != null, () => "Failed to find 'Loading Text No Image'!");

		if (loadingTextNoImageTransform != null)
		{
			loadingTextNoImage = loadingTextNoImageTransform.GetComponent<SpriteText>();
		}

		var tutorialTextTransform = this.transform.Find("Tutorial Text");
		Debug.Assert(tutorialTextTransform != null, () => "Failed to find 'Tutorial Text'!");

		if (tutorialTextTransform != null)
		{
			tutorialText = tutorialTextTransform.GetComponent<SpriteText>();
		}

		var tutorialImageTransform = this.transform.Find("Tutorial Image");
		Debug.Assert(tutorialImageTransform != null, () => "Failed to find 'Tutorial Image'!");

		if (tutorialImageTransform != null)
		{
			tutorialImage = tutorialImageTransform.GetComponent<Renderer>();
		}
	}
	
	/// <summary>
	/// Recomputed on each enable so the screen follows whichever level is current at that moment.
	/// </summary>
	private void OnEnable()
	{
		UpdateLoading();
	}

	/// <summary>
	/// Worlds must hold an entry at WorldIndex, or the indexing below throws.
	/// </summary>
	private void UpdateLoading()
	{
		var backgrounds = new HashSet<Renderer>();
		var pictures = new HashSet<Renderer>();

		// Gathers every renderer any slot can show, once each, so all of them are hidden before
		// only the chosen ones are switched back on.
		foreach (var world in Worlds)
		{
			backgrounds.UnionWith(world.Backgrounds);
			pictures.UnionWith(world.Pictures);
		}

		foreach (var background in backgrounds)
		{
			background.gameObject.SetActive(false);
		}
		foreach (var picture in pictures)
		{
			picture.gameObject.SetActive(false);
		}

		// Without a scene to load, the In occasion is used.
		var when = WhichLevelToLoadInfo.scene != null ? WhichLevelToLoadInfo.scene.When : Occasion.In;
		var loadingData = Worlds[WorldIndex].GetLevel(LevelIndex, when);

		Debug.Assert(loadingData.Background != null, () =>
			string.Format("No background found for level ({0},{1})", WorldIndex, LevelIndex)
		);

		Debug.Log(Squid.Channel.MetaGame, () =>
			"Loading data: " + loadingData
		);

		if (loadingData.Background != null)
		{
			loadingData.Background.gameObject.SetActive(true);
		}
		if (loadingData.Picture != null)
		{
			loadingData.Picture.gameObject.SetActive(true);
		}

		if (tutorialText != null)
		{
			tutorialText.LocalizationID = loadingData.Text;
		}

		// Stays null when no image is named or Resources.Load finds nothing, which selects the
		// no-image layout below.
		Texture texture = null;

		if (!string.IsNullOrEmpty(loadingData.Image))
		{
			var textureLoadPath = "Loading/" + loadingData.Image;

			texture = (Texture)Resources.Load(textureLoadPath);
			
			Debug.Assert(texture != null, () =>
				"Failed to load image '" + textureLoadPath + "'!"
			);
		}

		if (texture != null)
		{
			// Tutorial level
			if (tutorialImage != null)
			{
				tutorialImage.gameObject.SetActive(true);
				tutorialImage.material.mainTexture = texture;
			}
			if (loadingText != null)
			{
				loadingText.gameObject.SetActive(true);
				loadingText.LocalizationID = string.IsNullOrEmpty(loadingData.Loading) ? "COMMON_Loading_Loading" : loadingData.Loading;
			}
			if (loadingTextNoImage != null)
			{
				loadingTextNoImage.gameObject.SetActive(false);
			}
		}
		else
		{
			// Normal level
			if (tutorialImage != null)
			{
				tutorialImage.gameObject.SetActive(false);
			}
			if (loadingText != null)
			{
				loadingText.gameObject.SetActive(false);
			}
			if (loadingTextNoImage != null)
			{
				loadingTextNoImage.gameObject.SetActive(true);
				loadingTextNoImage.LocalizationID = string.IsNullOrEmpty(loadingData.Loading) ? "COMMON_Loading_Loading" : loadingData.Loading;
			}
		}
	}
}
