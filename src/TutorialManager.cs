/*
 * Runs tutorial lessons one at a time. Trigger queues a lesson unless tutorials are disabled or
 * storage marks it done. Update dequeues it and picks one of three windows by which of its text
 * and image are set. It then shows that window and freezes play, either through the NIS manager or
 * by setting timeScale to zero. The window button calls TutorialButton by name, which sets
 * Complete once the ignore timer has expired. The next Update releases the freeze, hides the
 * window, records the lesson in storage and frees the slot; a GameFlow resume re-shows a running
 * lesson's window.
 */
using System.Collections.Generic;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Unity.Extensions;
using Debug = FenvaVel.Debug;

using Squid.Tutorial;
using Squid.Extensions;


[AddComponentMenu("Tutorial/Tutorial Manager")]
public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Nis freezes play through the NisManager; Pause sets Time.timeScale to zero.
	/// </summary>
	public enum PresentationStyle { Nis, Pause }
	/// <summary>
	/// None: the current lesson is not shown yet. Running: its window is up. Complete: Update tears
	/// it down on its next pass.
	/// </summary>
	public enum LessonMode { None, Running, Complete }
	
	public const float IgnoreButtonTimeMax = 5.0f;
	
	private const string PanelName = "Panel Gameplay";

	/// <summary>
	/// Requested style only; StartTutorial falls back to Pause when no NisManager was found.
	/// </summary>
	public PresentationStyle Presentation = PresentationStyle.Nis;
	/// <summary>
	/// When set and the Nis style is used, the player is cross-faded into a looping idle animation
	/// while the lesson shows.
	/// </summary>
	public bool SquidIdle = false;
    /// <summary>
    /// Seconds of unscaled time after a window appears during which button taps are ignored.
    /// </summary>
    public float IgnoreButtonTime = 1.0f;
	
	private NisManager nisManager;
	private TutorialStorage storage;
	
	private TutorialWindow.TextOnly textOnly;
	private TutorialWindow.ImageOnly imageOnly;
	private TutorialWindow.TextAndImage textAndImage;
	private TutorialWindow activeWindow;
	
	/// <summary>
	/// Lesson being shown or torn down; null when the slot is free for the next queued lesson.
	/// </summary>
	private Lesson? lesson;
	private LessonMode mode;
	
	/// <summary>
	/// Style StartTutorial actually applied, which can differ from Presentation, so StopTutorial
	/// undoes the matching freeze.
	/// </summary>
	private PresentationStyle? currentPresentation;
	
	/// <summary>
	/// Null when taps are accepted, otherwise the seconds left.
	/// </summary>
	private float? ignoreButtonTimer;
	
	/// <summary>
	/// A lesson can sit here more than once, since Trigger checks storage and storage is only set
	/// when a lesson completes.
	/// </summary>
	private readonly Queue<Lesson> lessons = new Queue<Lesson>();
	
	
	public Lesson? Lesson { get { return lesson; } }
	public float? IgnoreButtonTimer { get { return ignoreButtonTimer; } }
	public LessonMode Mode { get { return mode; } }
	public TutorialStorage Storage { get { return storage; } }

	/// <summary>
	/// True means done. With `?:` binding looser than `||`, disabled tutorials or missing storage
	/// give true, otherwise storage decides.
	/// </summary>
	public bool this[Lesson lesson]
	{
		get
		{
			return	!MetaGame.EnabledTutorials
						||
							(storage == null)
								? true
								: storage[lesson];
		}
	}


	/// <summary>
	/// Returns true only when the lesson was queued; with no storage every enabled call queues it.
	/// </summary>
	public bool Trigger(Lesson lesson)
	{
		bool triggered = false;
		if ((storage == null) || !storage[lesson])
		{
			if (MetaGame.EnabledTutorials)
			{
				lessons.Enqueue(lesson);
				triggered |= true;
			}
		}
		return triggered;
	}

	
	/// <summary>
	/// Unity editor reset values, matching the field initializers.
	/// </summary>
	private void Reset()
	{
		IgnoreButtonTime = 1.0f;
		Presentation = PresentationStyle.Nis;
		SquidIdle = false;
	}

	private void Awake()
	{
		// Looked up by GameObject name; if absent, every lesson uses the Pause style.
		nisManager = GameObjUtil.GetComponent<NisManager>("Nis Manager");
		storage = GameObjUtil.GetComponent<TutorialStorage>(this);
	}

	private void Start()
	{
		GameFlow gameFlow = GameObjUtil.GetComponent<GameFlow>("GameFlow");
		if (gameFlow != null)
			gameFlow.OnResumed += Resumed;
		
		GameObject panelGameObj = GameObject.Find(PanelName);
		Debug.Assert(panelGameObj != null, "Unable to find 'Panel Gameplay'!");
		if (panelGameObj != null)
		{
			// Windows are built under GameFlow's tutorial root; the panel lookup only gates
			// whether they are built.
			Transform tutorialTransform = gameFlow.tutorialRoot.transform;
			Debug.Assert(tutorialTransform != null,
				"Unable to find '" + tutorialTransform + "' in '" + panelGameObj.name + "'!");
			if (tutorialTransform != null)
			{
				// Each window's button calls this component's TutorialButton by name; text and
				// image children are found inside each window's own named child.
				textOnly = new TutorialWindow.TextOnly(tutorialTransform.gameObject, "TextOnly", this, "TutorialButton", "Text");
				
				imageOnly = new TutorialWindow.ImageOnly(tutorialTransform.gameObject, "ImageOnly", this, "TutorialButton", "Image");
				
				textAndImage = new TutorialWindow.TextAndImage(tutorialTransform.gameObject, "TextAndImage", this, "TutorialButton", "Text", "Image");
			}
		}
	}

	private void Update()
	{
		// Counts down in real time, so it also expires with the Pause style, where timeScale is zero.
		if (ignoreButtonTimer != null)
		{
			// Clears to null once at or below zero, re-enabling the button; e.g. 1 s with 0.4 s
			// frames reads 0.6, 0.2, then -0.2 and clears.
			ignoreButtonTimer = ignoreButtonTimer - Time.unscaledDeltaTime;
			if (ignoreButtonTimer <= 0.0f)
				ignoreButtonTimer = null;
				
			this.SetDirty();
		}
		
		// A lesson is taken only when the slot is free, so lessons run strictly one after another,
		// each starting in None.
		if ((lesson == null) && (lessons.Count > 0))
		{
			lesson = lessons.Dequeue();
			mode = LessonMode.None;
		}
		
		if (lesson != null)
		{
			switch (mode)
			{
				case LessonMode.None:
                    // A lesson with neither text nor image is never shown and goes straight to
                    // Complete, where it is still marked done.
                    if (string.IsNullOrEmpty(lesson.Value.DisplayText()) && string.IsNullOrEmpty(lesson.Value.DisplayImage()))
					{
						Debug.Error("Lesson '" + lesson + "' contains no DisplayText and no DisplayImage!");
						mode = LessonMode.Complete;
					}
					else if (StartTutorial())
					{
						mode = LessonMode.Running;
						// The ignore timer restarts for each lesson shown.
						ignoreButtonTimer = IgnoreButtonTime;
						// No image gives TextOnly, no text gives ImageOnly, both give
						// TextAndImage.
						if (string.IsNullOrEmpty(lesson.Value.DisplayImage()))
						{
							textOnly.SetText(lesson.Value.DisplayText());
							activeWindow = textOnly;
						}
						else
						if (string.IsNullOrEmpty(lesson.Value.DisplayText()))
						{
							imageOnly.SetImage(lesson.Value.DisplayImage());
							activeWindow = imageOnly;
						}
						else
						{
							textAndImage.SetText(lesson.Value.DisplayText());
							textAndImage.SetImage(lesson.Value.DisplayImage());
							// DisplayText is a localization ID. This one lesson gets its own image
							// and text offsets inside the combined window; all others share the
							// second set.
							if (lesson.Value.DisplayText() == "IGHC_W0L1_HowToSwim")
							{
								UnityEngine.Debug.Log("Showing tutorial with text:" + lesson.Value.DisplayText());
								textAndImage.imageGO.transform.localPosition = new Vector3(0, 1.35f, -3.626f);
								textAndImage.text.transform.localPosition = new Vector3(0, -1.05f,-1.3776f);
							}
							else
							{
								textAndImage.imageGO.transform.localPosition = new Vector3(0, 0.54f,-3.626f);
								textAndImage.text.transform.localPosition = new Vector3(0, -1.55f,-1.3776f);
							}
							activeWindow = textAndImage;
						}
						activeWindow.Show();
						// Sends "TutorialStart" to any Event method on this GameObject or its
						// children; a receiver is optional.
						this.BroadcastMessage("Event", "TutorialStart", SendMessageOptions.DontRequireReceiver);
					}
					else
						mode = LessonMode.Complete;

					this.SetDirty();
				break;
				case LessonMode.Running:
				break;
				case LessonMode.Complete:
					// The freeze is released before the window is hidden.
					StopTutorial();
					Debug.Assert(activeWindow != null, "No active window!");
					if (activeWindow != null)
					{
						activeWindow.Hide();
						activeWindow = null;
						this.BroadcastMessage("Event", "TutorialEnd", SendMessageOptions.DontRequireReceiver);
					}

					// Marking done only here means a finished lesson is refused by later Trigger
					// calls, but copies already queued will still run.
					if (lesson != null)
					{
						if (storage != null)
							storage[lesson.Value] = true;
						lesson = null;
					}
					// Together with the null lesson, this lets the next Update dequeue.
					mode = LessonMode.None;

					this.SetDirty();
				break;
			}
		}
	}

	/// <summary>
	/// Freezes gameplay and records which style was used; Nis needs a NisManager, otherwise Pause
	/// is applied. Returns true on both paths.
	/// </summary>
	private bool StartTutorial()
	{
		if (Presentation == PresentationStyle.Nis && (nisManager != null))
		{
			currentPresentation = PresentationStyle.Nis;
			
			nisManager.NisActive = true;
            if (SquidIdle)
            {
                // Cross-fades the player to a looping idle over 0.5 seconds; skipped when it has
                // no AnimHelper.
                AnimHelper animHelper = GameObjUtil.GetComponent<AnimHelper>(FunGame.player);
                if (animHelper != null)
                    animHelper.SetAnim("idle", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams.CrossFade(0.5f));
            }
		}
		else
		{
			currentPresentation = PresentationStyle.Pause;
			
			Time.timeScale = 0.0f;
		}
		
		return true;
	}
	
	/// <summary>
	/// Undoes the recorded freeze. If no style was recorded, or Nis was recorded but the NisManager
	/// is gone, it logs an error and clears both freezes anyway, so it returns true on every path.
	/// </summary>
	private bool StopTutorial()
	{
		bool succeeded = false;
		if (currentPresentation != null)
		{
			switch (currentPresentation.Value)
			{
				case PresentationStyle.Nis:
					if (nisManager != null)
					{
						nisManager.NisActive = false;
						succeeded = true;
					}
				break;
				case PresentationStyle.Pause:
					Time.timeScale = 1.0f;
					succeeded = true;
				break;
			}
		}
		
		if (!succeeded)
		{
			Debug.Error("Failure trying to stop tutorial: " +
				(currentPresentation == null ? "no current presentation style is specified!" : "error resetting style " + currentPresentation) + "!");
			
			if (nisManager != null)
				nisManager.NisActive = false;
			
			Time.timeScale = 1.0f;
			
			succeeded = true;
		}
		
		return succeeded;
	}

	/// <summary>
	/// Invoked by name from the window button. Taps while the timer runs are dropped; otherwise the
	/// teardown happens on the next Update.
	/// </summary>
	private void TutorialButton()
	{
		if (ignoreButtonTimer == null)
		{
			Debug.Assert(lesson != null, "Tutorial Button pressed, but no active tutorial!");
			Debug.Assert(mode == LessonMode.Running, "Tutorial Button pressed, but unexpected mode '" + mode + "'!");
			mode = LessonMode.Complete;

			this.SetDirty();
		}
	}

	/// <summary>
	/// Re-activates the running lesson's window when GameFlow resumes; other modes do nothing.
	/// </summary>
	private void Resumed()
	{
		switch (mode)
		{
			case LessonMode.Running:
				Debug.Assert(activeWindow != null, () => "No active window to Resume!");
				if (activeWindow != null)
					activeWindow.Show();
			break;
		}
	}


	/// <summary>
	/// Toggles a named window child together with the Background, Blocker and Button children of
	/// the same root.
	/// </summary>
	private abstract class TutorialWindow
	{
		protected enum Element { Background, Blocker, Button, Window }

		/// <summary>
		/// Public so the manager can reposition the text and image per lesson.
		/// </summary>
		public SpriteText text;
		
		public GameObject imageGO;
		/// <summary>
		/// Renderer material whose texture is swapped for each lesson.
		/// </summary>
		protected Material image;
		
		protected readonly Dictionary<Element, GameObject> gameObjs = new Dictionary<Element, GameObject>();


		/// <summary>
		/// Finds the four children by name, points the button's tap at callbackMethod on
		/// callbackBehaviour, then starts hidden. Subclass constructors then find their text and
		/// image inside the window child.
		/// </summary>
		public TutorialWindow(GameObject rootGameObj, string windowName, MonoBehaviour callbackBehaviour, string callbackMethod)
		{
			Debug.Assert(rootGameObj != null, "Null GameObject for window of type '" + this.GetType().Name + "'!");
			if (rootGameObj != null)
			{
				gameObjs[Element.Background] = GameObjUtil.FindChild(rootGameObj, "Background");
				gameObjs[Element.Blocker] = GameObjUtil.FindChild(rootGameObj, "Blocker");
				gameObjs[Element.Button] = GameObjUtil.FindChild(rootGameObj, "Button");
				gameObjs[Element.Window] = GameObjUtil.FindChild(rootGameObj, windowName);
				
				if (gameObjs[Element.Button] != null)
				{
					UIButton btn = GameObjUtil.GetComponent<UIButton>(gameObjs[Element.Button]);
					Debug.Assert(btn != null, "Failed to find button in window '" + gameObjs[Element.Button].name + "'!");
					if (btn != null)
					{
						btn.whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
						btn.scriptWithMethodToInvoke = callbackBehaviour;
						btn.methodToInvoke = callbackMethod;
					}
				}
				
				// All three windows share one root and so share Background, Blocker and Button;
				// each constructor's Hide also hides those.
				Hide();
			}
		}
		
		public void Show()
		{
			foreach (KeyValuePair<Element, GameObject> kvp in gameObjs)
			{
				if (kvp.Value != null)
					kvp.Value.SetActive(true);
			}
		}
		
		public void Hide()
		{
			foreach (KeyValuePair<Element, GameObject> kvp in gameObjs)
			{
				if (kvp.Value != null)
					kvp.Value.SetActive(false);
			}
			
			// Dropping the texture reference before UnloadUnusedAssets lets Unity free a texture
			// loaded by Resources.Load once nothing else uses it.
			if (image != null)
				image.mainTexture = null;
			Resources.UnloadUnusedAssets();
		}
		
		
		/// <summary>
		/// The string becomes a localization ID, not literal text.
		/// </summary>
		public void SetText(string text)
		{
			Debug.Assert(this.text != null, "Unable to set text in TutorialWindow '" + this.GetType().Name + "': no text object found!");
			if (this.text != null)
				this.text.LocalizationID = text;
		}
		
		public void SetImage(string imageName)
		{
			Debug.Assert(image != null, () => "Unable to set image in TutorialWindow '" + this.GetType().Name + "': no image material found!");
			Debug.Assert(!string.IsNullOrEmpty(imageName), () => "Unable to set image in TutorialWindow '" + this.GetType().Name + "': no image name found!");
			if ((image != null) && !string.IsNullOrEmpty(imageName))
			{
				// Images load from a Tutorial folder under Resources; e.g. a DisplayImage of "X"
				// loads "Tutorial/X".
				string textureLoadPath = "Tutorial/" + imageName;
				Texture texture = Resources.Load(textureLoadPath) as Texture;
				Debug.Assert(texture != null, () => "Failed to load image '" + textureLoadPath + "'!");
				if (texture != null)
					image.mainTexture = texture;
			}
		}
		
		/// <summary>
		/// Also stores any child named "Image" in imageGO, independent of the name passed to
		/// FindImageObj.
		/// </summary>
		protected void FindTextObj(string textObjName)
		{
			if (gameObjs[Element.Window] != null)
			{
				Transform textTransform = gameObjs[Element.Window].transform.Find(textObjName);
				Debug.Assert(textTransform != null,
					"Unable to find '" + textObjName + "' in '" + gameObjs[Element.Window].name + "'!");
				if (textTransform != null)
					text = GameObjUtil.GetComponent<SpriteText>(textTransform);
				
				Transform imageTransf = gameObjs[Element.Window].transform.Find("Image");
				if (imageTransf != null)
					imageGO = imageTransf.gameObject;
			}
		}
	
		protected void FindImageObj(string imageObjName)
		{
			if (gameObjs[Element.Window] != null)
			{
				Transform imageTransform = gameObjs[Element.Window].transform.Find(imageObjName);
				Debug.Assert(imageTransform != null,
					"Unable to find '" + imageObjName + "' in '" + gameObjs[Element.Window].name + "'!");
				if (imageTransform != null)
				{
					// Reading .material gives this renderer its own material instance, so texture
					// swaps don't touch the shared asset.
					MeshRenderer mr = GameObjUtil.GetComponent<MeshRenderer>(imageTransform);
					if (mr != null)
						image = mr.material;
				}
			}
		}
		
		
		public class TextOnly : TutorialWindow
		{
			public TextOnly(GameObject rootGameObj, string windowName, MonoBehaviour callbackBehaviour, string callbackMethod, string textName)
				: base(rootGameObj, windowName, callbackBehaviour, callbackMethod)
			{
				FindTextObj(textName);
			}
		}
		
		public class ImageOnly : TutorialWindow
		{
			public ImageOnly(GameObject rootGameObj, string windowName, MonoBehaviour callbackBehaviour, string callbackMethod, string imageName)
				: base(rootGameObj, windowName, callbackBehaviour, callbackMethod)
			{
				FindImageObj(imageName);
			}
		}

		public class TextAndImage : TutorialWindow
		{
			public TextAndImage(GameObject rootGameObj, string windowName, MonoBehaviour callbackBehaviour, string callbackMethod, string textName, string imageName)
				: base(rootGameObj, windowName, callbackBehaviour, callbackMethod)
			{
				FindTextObj(textName);
				FindImageObj(imageName);
			}
		}
	}
}
