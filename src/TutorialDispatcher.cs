/*
 * Base component that triggers a tutorial lesson when the player enters its trigger, through the
 * TutorialManager that Awake finds on Gameplay. Start can clear the lesson's stored flag on level
 * load. It also subscribes to the player's HealthManager death reset, so the flag can be cleared
 * again when the player dies. TutorialEvent builds on it by overriding Reset and Awake and calling
 * the base versions.
 */
using FenvaVel.Unity;
using Squid.Tutorial;
using UnityEngine;
using Debug = FenvaVel.Debug;

public abstract class TutorialDispatcher : MonoBehaviour
{
	public LessonSavedAsString Lesson = new LessonSavedAsString();
	public bool ResetOnLevelLoad;
	public bool ResetOnSquidDeath;

	protected TutorialManager tutorialManager;

	protected virtual void Reset()
	{
		Lesson.Reset();
		ResetOnLevelLoad = false;
		ResetOnSquidDeath = false;
	}
	
	protected virtual void Awake()
	{
		// Ensure collider is set up correctly
		Debug.Assert(collider != null, "No collider for TutorialTrigger '" + name + "'!");
		Debug.Assert(collider == null || collider.isTrigger, "Collider for TutorialTrigger '" + name + "' is not a trigger!");

		tutorialManager = GameObjUtil.GetComponent<TutorialManager>("Gameplay");
	}


	// Use this for initialization
	protected virtual void Start ()
	{
		if (ResetOnLevelLoad)
		{
			if (Lesson.Value.HasValue && tutorialManager != null && tutorialManager.Storage != null)
			{
				// Writing false to Storage for the lesson resets it; the guard covers an unset
				// lesson and a missing manager or storage.
				tutorialManager.Storage[Lesson.Value.Value] = false;
			}
		}
		
		Debug.Assert(FunGame.player != null, "No player found by TutorialDispatcher '" + name + "'!");
		
		if (FunGame.player != null)
		{
			HealthManager healthManager = GameObjUtil.GetComponent<HealthManager>(FunGame.player);
			if (healthManager != null)
			{
				// The handler checks ResetOnSquidDeath itself, so it is registered whether or not
				// that flag is set.
				healthManager.OnDeathReset += OnSquidDeath;
			}	
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			Debug.Assert(Lesson.Value.HasValue, "No lesson specified for TutorialTrigger '" + name + "'!");
			
			if (Lesson.Value.HasValue && tutorialManager != null)
			{
				tutorialManager.Trigger(Lesson.Value.Value);
			}

		}
	}
	
	private void OnSquidDeath(HealthManager hm)
	{
		if (ResetOnSquidDeath)
		{
			if (Lesson.Value.HasValue && tutorialManager != null && tutorialManager.Storage != null)
			{
				tutorialManager.Storage[Lesson.Value.Value] = false;
			}
		}
	}
}
