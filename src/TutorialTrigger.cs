/*
 * When an object tagged Player enters this trigger collider, it optionally sets a PlayerPrefs flag
 * that unlocks one skill. It then asks the inherited tutorialManager to queue the configured
 * lesson.
 */
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;
using Debug = FenvaVel.Debug;
using Squid.Tutorial;


[RequireComponent(typeof(Collider))]
[AddComponentMenu("Tutorial/Tutorial Trigger")]
public class TutorialTrigger : TutorialDispatcher
{
	public enum Skill { None, Dash,Inking, Hypno }
	public Skill skillToUnlock;


	protected override void Awake()
	{
		base.Awake();

		Debug.Assert(collider != null, "No collider for TutorialTrigger '" + name + "'!");
		// Only asserts; a non-trigger collider would not raise OnTriggerEnter.
		Debug.Assert((collider == null) || collider.isTrigger, "Collider for TutorialTrigger '" + name + "' is not a trigger!");
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			// The skill flag is written on every Player entry, whether or not the lesson gets
			// queued.
			if(skillToUnlock == Skill.Dash)
				PlayerPrefs.SetInt (DashiSquid.CAN_DASH_KEY,1);
			if(skillToUnlock == Skill.Inking)
				PlayerPrefs.SetInt (Inker.CAN_INK_KEY,1);
			if(skillToUnlock == Skill.Hypno)
				PlayerPrefs.SetInt (DashiSquid.CAN_HYPNO_KEY,1);
			Debug.Assert(Lesson.Value.HasValue, "No lesson specified for TutorialTrigger '" + name + "'!");
			if (Lesson.Value.HasValue && (tutorialManager != null))
				tutorialManager.Trigger(Lesson.Value.Value);
		}
	}
}
