// Stand-in for the Unity engine: the legacy Animation component, its states and clips (states advance
// with time, play, stop, cross-fade and blend; no pose is computed).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	/// <summary>A clip: only its name, length and wrap mode (the host makes placeholders of a given length).</summary>
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
			name = string.Empty;
		}

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	/// <summary>
	/// One clip in an Animation. time keeps counting past the clip's end for Loop, PingPong and
	/// ClampForever (normalizedTime goes past 1); a Once state stops and rewinds at the end.
	/// </summary>
	public class AnimationState
	{
		readonly List<Transform> mixingTransforms = new List<Transform>();

		// Weight fade in progress (CrossFade, Blend).
		internal bool fading;
		internal float fadeTarget;
		internal float fadeSpeed;
		internal bool stopWhenFadedOut;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
			speed = 1f;
		}

		public string name { get; set; }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} (layer {1}, weight {2:0.00}, time {3:0.00})", name, layer, weight, time);
		}

		public AnimationClip clip { get; private set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length
		{
			get { return clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Limits the state to that bone (and its children); kept, there are no bones to move.</summary>
		public void AddMixingTransform(Transform mix)
		{
			mixingTransforms.Add(mix);
		}

		internal void FadeTo(float target, float fadeLength, bool stopAtZero)
		{
			fadeTarget = target;
			stopWhenFadedOut = stopAtZero;
			if (fadeLength <= 0f || weight == target)
			{
				weight = target;
				fading = false;
			}
			else
			{
				fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
				fading = true;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		const float DefaultFade = 0.3f;

		readonly List<AnimationState> states = new List<AnimationState>();
		readonly HashSet<int> syncedLayers = new HashSet<int>();
		AnimationClip defaultClip;
		bool autoPlayChecked;

		/// <summary>The default clip; setting it also adds a state for it when there is none of its name.</summary>
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		/// <summary>Plays the default clip in the first frame this component runs.</summary>
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in states)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		/// <summary>Adds a state named newName for the clip (a state of that name is replaced).</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: the clip for " + newName + " is null.");
				return;
			}
			var state = new AnimationState(clip, newName);
			int index = states.FindIndex(s => s.name == newName);
			if (index >= 0)
			{
				states[index] = state;
			}
			else
			{
				states.Add(state);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		/// <summary>
		/// Plays the state at full weight and stops the others of its layer (or all). A state that is
		/// already playing keeps its time.
		/// </summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState state in states)
			{
				if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
				{
					StopState(state);
				}
			}
			target.enabled = true;
			target.FadeTo(1f, 0f, false);
			return true;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, DefaultFade);
		}

		/// <summary>
		/// Fades the state in to weight 1 over fadeLength seconds while the other playing states of
		/// its layer (or all) fade out and stop.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				return;
			}
			foreach (AnimationState state in states)
			{
				if (state != target && state.enabled && (mode == PlayMode.StopAll || state.layer == target.layer))
				{
					state.FadeTo(0f, fadeLength, true);
					if (!state.fading && state.weight <= 0f)
					{
						StopState(state);
					}
				}
			}
			target.enabled = true;
			target.FadeTo(1f, fadeLength, false);
		}

		/// <summary>Moves one state's weight to targetWeight over fadeLength seconds, leaving the others.</summary>
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = DefaultFade)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				return;
			}
			target.enabled = true;
			target.FadeTo(targetWeight, fadeLength, false);
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				StopState(state);
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				StopState(state);
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		/// <summary>Applies the current pose; there are no bones to pose.</summary>
		public void Sample()
		{
		}

		/// <summary>The states of the layer then advance at one rate so they stay at the same normalized time.</summary>
		public void SyncLayer(int layer)
		{
			syncedLayers.Add(layer);
		}

		AnimationState Find(string name)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			}
			return state;
		}

		static void StopState(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
			state.weight = 0f;
			state.fading = false;
		}

		WrapMode EffectiveWrapMode(AnimationState state)
		{
			if (state.wrapMode != WrapMode.Default)
			{
				return state.wrapMode;
			}
			return wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once;
		}

		/// <summary>In a synced layer each state's rate is scaled by its length over the weighted mean length.</summary>
		float SyncRate(AnimationState state)
		{
			if (!syncedLayers.Contains(state.layer))
			{
				return 1f;
			}
			float totalWeight = 0f, weightedLength = 0f;
			foreach (AnimationState other in states)
			{
				if (other.enabled && other.layer == state.layer)
				{
					totalWeight += other.weight;
					weightedLength += other.weight * other.length;
				}
			}
			if (totalWeight <= 0f || weightedLength <= 0f)
			{
				return 1f;
			}
			return state.length / (weightedLength / totalWeight);
		}

		protected internal override void EngineTick(float dt)
		{
			if (!enabled)
			{
				return;
			}
			if (!autoPlayChecked)
			{
				autoPlayChecked = true;
				if (playAutomatically && defaultClip != null && !isPlaying)
				{
					Play();
				}
			}
			var rates = new float[states.Count];
			for (int i = 0; i < states.Count; i++)
			{
				rates[i] = SyncRate(states[i]);
			}
			for (int i = 0; i < states.Count; i++)
			{
				AnimationState state = states[i];
				if (!state.enabled)
				{
					state.fading = false;
					continue;
				}
				float step = dt * state.speed * rates[i];
				state.time += step;
				if (EffectiveWrapMode(state) == WrapMode.Once &&
					((step > 0f && state.time >= state.length) || (step < 0f && state.time <= 0f)))
				{
					StopState(state);
					continue;
				}
				if (state.fading)
				{
					state.weight = Mathf.MoveTowards(state.weight, state.fadeTarget, state.fadeSpeed * dt);
					if (state.weight == state.fadeTarget)
					{
						state.fading = false;
						if (state.stopWhenFadedOut && state.weight <= 0f)
						{
							StopState(state);
						}
					}
				}
			}
		}

		/// <summary>A copy starts with fresh states for the same clips, as a newly loaded object does.</summary>
		protected internal override void OnCloned(Object source)
		{
			foreach (AnimationState state in ((Animation)source).states)
			{
				AddClip(state.clip, state.name);
			}
			autoPlayChecked = false;
		}
	}
}
