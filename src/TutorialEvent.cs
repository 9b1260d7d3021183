/*
 * A tutorial dispatcher that also triggers its lesson when an Event message matches EventName,
 * alongside the inherited player-trigger path; Awake asserts that a name is set.
 */
using UnityEngine;
using Debug = FenvaVel.Debug;

[AddComponentMenu("Tutorial/Tutorial Event")]
public class TutorialEvent : TutorialDispatcher
{
	public string EventName = string.Empty;

	protected override void Reset()
	{
		base.Reset();
		EventName = string.Empty;
	}

	protected override void Awake()
	{
		base.Awake();

		Debug.Assert(!string.IsNullOrEmpty(EventName), "No event name specified for TutorialEvent '" + name + "'!");
	}
	
	void Event(string eventName)
	{
		// Exact, case-sensitive match against EventName.
		if (eventName == EventName)
		{
			Debug.Assert(Lesson.Value.HasValue, () => string.Format("No lesson specified for TutorialEvent '{0}' on '{1}'!", EventName, name));
			
			if (Lesson.Value.HasValue && tutorialManager != null)
			{
				tutorialManager.Trigger(Lesson.Value.Value);
			}
			
		}
	}
}
