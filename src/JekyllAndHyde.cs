using System;
using System.Linq;
using UnityEngine;
using FenvaVel.Unity;
using Squid.JekyllAndHyde;
using Debug = FenvaVel.Debug;

/// <summary>
/// Switches a creature between its two modes. Entering a mode turns off the other mode's states,
/// turns on the new mode's transition state and waits for its transition (timer, anim or event);
/// once the transition is over the transition state is turned off, the mode's state is turned on
/// and its state anim plays. A mode with an exit timer enters the other mode when it runs out.
/// The handlers on the object hear of every new mode.
/// </summary>
[AddComponentMenu("Creatures/JekyllAndHyde")]
public class JekyllAndHyde : MonoBehaviour
{
	public ModeData Jekyll = new ModeData();
	public ModeData Hyde = new ModeData();

	private Squid.JekyllAndHyde.Mode? mode;
	private ModeTransition modeEntry;
	private ModeTransition modeExit;

	private Fish fish;
	private AnimHelper animHelper;

	/// <summary>
	/// Null until the first mode is entered in Start.
	/// </summary>
	public Squid.JekyllAndHyde.Mode? Mode
	{
		get { return mode; }
	}

	/// <summary>
	/// The transition into the current mode; null once it is over and the mode's state is on.
	/// </summary>
	public ModeTransition ModeEntry
	{
		get { return modeEntry; }
	}

	public void EnterMode(Squid.JekyllAndHyde.Mode newMode)
	{
		// An entry still running is cut short; the states of the old mode are turned off before
		// the new mode's transition state is turned on, so shared entries end up on.
		if (modeEntry != null)
		{
			modeEntry.Cancel();
		}
		if (mode.HasValue)
		{
			ModeData oldData = GetModeData(mode.Value);
			oldData.SetTransitionStateEnabled(this, false);
			oldData.SetStateEnabled(this, false);
		}

		mode = newMode;
		modeExit = null;

		ModeData data = GetModeData(newMode);
		data.SetTransitionStateEnabled(this, true);
		modeEntry = CreateEntry(newMode, data);

		Debug.Log(Squid.Channel.Creatures, () => "'" + name + "' entering " + modeEntry);

		foreach (JekyllAndHydeHandler handler in GetComponents<JekyllAndHydeHandler>())
		{
			handler.OnNewMode(mode);
		}
	}

	private void Reset()
	{
		Jekyll.Reset();
		Hyde.Reset();
	}

	private void Awake()
	{
		fish = GetComponent<Fish>();
		animHelper = GetComponent<AnimHelper>();

		// Only names that resolve to a type found on this object are kept.
		string[] validComponents = (from component in GetComponents<Component>()
									select component.GetType().ToString()).Distinct()
									.Where(componentName => Type.GetType(componentName) != null).ToArray();
		Jekyll.CleanComponents(validComponents);
		Hyde.CleanComponents(validComponents);
	}

	private void Start()
	{
		// Both modes start switched off, then the creature enters Jekyll; the first transition is
		// randomized so creatures that start together fall out of step.
		foreach (ModeData data in new[] { Jekyll, Hyde })
		{
			data.SetTransitionStateEnabled(this, false);
			data.SetStateEnabled(this, false);
		}
		EnterMode(Squid.JekyllAndHyde.Mode.Jekyll);
		if (modeEntry != null)
		{
			modeEntry.Randomize();
		}
	}

	private void Update()
	{
		if (!mode.HasValue)
		{
			return;
		}

		ModeData data = GetModeData(mode.Value);
		if (modeEntry != null)
		{
			TransitionOutcome outcome = modeEntry.Outcome;
			if (outcome != TransitionOutcome.None)
			{
				// An aborted transition still ends in the mode it was entering.
				Debug.Log(Squid.Channel.Creatures, () => "'" + name + "' in mode '" + mode + "' (" + outcome + ")");
				modeEntry = null;
				data.SetTransitionStateEnabled(this, false);
				data.SetStateEnabled(this, true);
				PlayStateAnim(data.StateAnim);
				if (data.ExitTimer)
				{
					modeExit = new ModeTransition.Timed(Other(mode.Value), data.ExitTimeMin, data.ExitTimeMax);
				}
			}
		}
		else if (modeExit != null && modeExit.Outcome == TransitionOutcome.Complete)
		{
			EnterMode(modeExit.Mode);
		}
	}

	private ModeTransition CreateEntry(Squid.JekyllAndHyde.Mode newMode, ModeData data)
	{
		switch (data.TransitionCompleteTrigger)
		{
			case Trigger.Anim:
				return new ModeTransition.Anim(newMode, fish, animHelper, data.TransitionCompleteAnim);
			case Trigger.Event:
				return new ModeTransition.Event(newMode);
			default:
				return new ModeTransition.Timed(newMode, data.TransitionCompleteTimeMin, data.TransitionCompleteTimeMax);
		}
	}

	private void PlayStateAnim(string animName)
	{
		if (!string.IsNullOrEmpty(animName))
		{
			if (fish != null)
			{
				fish.PlayAnim(animName, Fish.PlayTime.Immediate, AnimUtil.WrapMode.Loop);
			}
			else if (animHelper != null)
			{
				animHelper.SetAnim(animName, AnimUtil.WrapMode.Loop);
			}
		}
	}

	private ModeData GetModeData(Squid.JekyllAndHyde.Mode forMode)
	{
		return (forMode == Squid.JekyllAndHyde.Mode.Hyde) ? Hyde : Jekyll;
	}

	private static Squid.JekyllAndHyde.Mode Other(Squid.JekyllAndHyde.Mode forMode)
	{
		return (forMode == Squid.JekyllAndHyde.Mode.Hyde) ? Squid.JekyllAndHyde.Mode.Jekyll : Squid.JekyllAndHyde.Mode.Hyde;
	}
}
