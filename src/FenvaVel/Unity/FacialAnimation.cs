/*
 * Chooses which facial clip plays from a set of timed, prioritized emotions. Apply stores an
 * EmotionData under a new EmotionHandle. Each Update ticks the timers and drops expired entries,
 * except between StartNis and EndNis events. When the highest-priority handle changes, Update
 * plays that emotion's clip looping on AnimLayer through AnimHelper, or plays the default clip
 * once none remain. Release, or EmotionHandle.Complete, removes an entry early.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using FenvaVel.Unity;
using Squid.Anim;

using UnityEngine;
using Debug = FenvaVel.Debug;
using EmotionHandle = FenvaVel.Unity.FacialAnimation.EmotionHandle;
using EmotionData = FenvaVel.Unity.FacialAnimation.EmotionData;
using IEmotion = FenvaVel.Unity.FacialAnimation.IEmotion;

namespace FenvaVel.Unity
{
	public static class FacialAnimation
	{
		/// <summary>
		/// Identity key for one applied emotion; handles compare by reference, so the same IEmotion
		/// can be applied several times at once.
		/// </summary>
		public class EmotionHandle
		{
			private readonly global::FacialAnimation facialAnimation;

			public EmotionHandle(global::FacialAnimation facialAnimation)
			{
				this.facialAnimation = facialAnimation;
			}

			public void Complete()
			{
				if (facialAnimation != null)
					facialAnimation.Release(this);
			}
		}


		public class EmotionData
		{
			private readonly IEmotion emotion;
			/// <summary>
			/// Seconds left; null means the emotion never expires.
			/// </summary>
			private float? timer;

			public EmotionData(IEmotion emotion) : this(emotion, null)
			{

			}
			
			public EmotionData(IEmotion emotion, float? time)
			{
				this.emotion = emotion;
				timer = time;
			}

			public IEmotion Emotion { get { return emotion; } }

			public void Update(float dt)
			{
				if (timer != null)
					timer -= dt;
			}

			public bool IsExpired
			{
				get { return timer != null && timer <= 0.0f; }
			}

			/// <summary>
			/// A timer of 1.5, for example, appends " -&gt; 1.50" to the emotion's text.
			/// </summary>
			public override string ToString()
			{
				var str = emotion != null ? emotion.ToString() : "Null";
				if (timer != null)
					str += string.Format(" -> {0:0.00}", timer);
				return str;
			}
		}

		public interface IEmotion
		{
			string AnimName { get; }
			int Priority { get; }
		}
	}
}
/// <summary>
/// Facial animation manager using generic AnimHelper for animations
/// </summary>

[RequireComponent(typeof(AnimHelper))]
public class FacialAnimation : MonoBehaviour, IEnumerable<EmotionData>
{
	public const int AnimLayerDefault = 100;

	public int AnimLayer = AnimLayerDefault;
	[SerializeField, HideInInspector] private Transform facialTransform;

	private AnimHelper animHelper;
	private string defaultEmotionAnimName;

	private readonly Dictionary<EmotionHandle, EmotionData> emotions = new Dictionary<EmotionHandle, EmotionData>();

	private EmotionHandle current;
	private bool isNis = false;

	IEnumerator IEnumerable.GetEnumerator()
	{
		return emotions.Values.GetEnumerator();
	}

	public Transform FacialTransform
	{
		get { return facialTransform; }
		set
		{
			if (value != facialTransform)
			{
				// Accepts only null, this object's transform or a descendant of it; any other
				// value is warned about and the old value is kept.
				if (value == null || value == transform || value.IsDescendentOf(transform))
				{
					facialTransform = value;
				}
				else
				{
					Debug.Warning("Facial Transform must be descended from Game Object '" + name + "'!");
				}
			}
		}
	}

	public string DefaultEmotionAnimName
	{
		get { return defaultEmotionAnimName; }
		set
		{
			defaultEmotionAnimName = value;
			// A fresh handle matches no stored emotion, so the next Update sees a change and plays
			// the new default.
			if (defaultEmotionAnimName != null && current == null)
				current = new EmotionHandle(this);
		}
	}
	

	public EmotionHandle Apply(IEmotion emotion)
	{
		return Apply(emotion, null);
	}

	public EmotionHandle Apply(IEmotion emotion, float? time)
	{
		EmotionHandle handle = null;
		// Returns null and stores nothing when no AnimHelper was found, e.g. after Awake removed
		// this component.
		if (animHelper != null)
		{
			handle = new EmotionHandle(this);
			emotions[handle] = new EmotionData(emotion, time);
		}
		return handle;
	}

	public void Release(EmotionHandle handle)
	{
		if (handle != null)
		{
			emotions.Remove(handle);
		}
	}

	public IEnumerator<EmotionData> GetEnumerator()
	{
		return emotions.Values.GetEnumerator();
	}
	
	private void Reset()
	{
		AnimLayer = AnimLayerDefault;
		facialTransform = null;
	}

	private void Awake()
	{
		// Without a facial transform SetFacialAnim cannot build its mixer, so the component
		// removes itself.
		if (facialTransform == null)
		{
			Debug.Error("No facial Transform specified for '" + name + "' - Removing FacialAnimation script!");
			Destroy(this);
			return;
		}

		animHelper = GameObjUtil.GetComponent<AnimHelper>(this);
	}

	private void OnDisable()
	{
		// A component disabled on an active object is checked again a frame later by
		// ResetIfDisabled; this check is skipped when the whole object is deactivated.
		if (gameObject.active == true)
		{
			StartCoroutine(ResetIfDisabled());
		}
	}

	private void Update()
	{
		if (!isNis)
		{
			// Update timers
			foreach (var emotion in emotions.Where(e => { e.Value.Update(Time.deltaTime); return e.Value.IsExpired; }).ToList())
			{
				emotions.Remove(emotion.Key);
			}
		}

		// Get emotion with highest priority
		var highest = emotions.DefaultIfEmpty().Aggregate((curmax, emotionData) => 
		                                                 (curmax.Key == null || emotionData.Value.Emotion.Priority > curmax.Value.Emotion.Priority)
		                                                 ? emotionData : curmax);
		if (highest.Key != current)
		{
			if (highest.Value != null)
			{
				SetFacialAnim(highest.Value.Emotion.AnimName);
			}
			else if (!string.IsNullOrEmpty(defaultEmotionAnimName))
			{
				SetFacialAnim(defaultEmotionAnimName);
			}

			// current becomes null once no emotions are left, so the default clip is not reapplied
			// every frame.
			current = highest.Key;
		}
	}

	private void SetFacialAnim(string animName)
	{
		if (!string.IsNullOrEmpty(animName))
		{
			// Plays the clip looping from the start on AnimLayer, limited to facialTransform; an
			// empty name stops the layer instead.
			var mixer = new Mixer(AnimLayer, facialTransform);
			animHelper.SetAnim(animName, AnimUtil.PlayMode.Start, AnimUtil.WrapMode.Loop, mixer);
		}
		else
		{
			animHelper.StopLayer(AnimLayer);
		}
	}

	private IEnumerator ResetIfDisabled()
	{
		// Waiting one frame means a disable followed by a re-enable within that frame leaves the
		// pose alone.
		yield return null;
		if (enabled == false)
		{
			// one last set anim for the default pose
			SetFacialAnim(defaultEmotionAnimName);
			current = null;
		}
	}

	/// <summary>
	/// Toggles the pause on emotion timers and ignores other event names; priority selection keeps
	/// running while paused.
	/// </summary>
	private void Event(string eventName)
	{
		switch (eventName)
		{
			case "StartNis":
				isNis = true;
				break;
			case "EndNis":
				isNis = false;
				break;
		}
	}
}
