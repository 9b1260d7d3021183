// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener (playback is timed, nothing is heard).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	/// <summary>A clip: only its name and length in seconds (the host makes placeholders of a given length).</summary>
	public class AudioClip : Object
	{
		public AudioClip()
		{
			name = string.Empty;
		}

		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
	}

	/// <summary>
	/// Playback runs on real (unscaled) time, as audio is not slowed by Time.timeScale, at the
	/// pitch's rate; it ends at the clip's length unless it loops. A disabled source, or one on an
	/// inactive object, does not play.
	/// </summary>
	public class AudioSource : Behaviour
	{
		AudioClip currentClip;
		float volumeValue = 1f;
		float pitchValue = 1f;
		float position;
		bool playing;
		bool paused;
		bool positionSet;
		float oneShotRemaining;
		bool awakeChecked;

		/// <summary>A new clip stops the source and rewinds it.</summary>
		public AudioClip clip
		{
			get { return currentClip; }
			set
			{
				if (value == currentClip)
				{
					return;
				}
				currentClip = value;
				playing = paused = false;
				position = 0f;
			}
		}

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp(value, 0f, 1f); }
		}

		public float pitch
		{
			get { return pitchValue; }
			set { pitchValue = Mathf.Clamp(value, -3f, 3f); }
		}

		public bool loop { get; set; }

		/// <summary>Starts the clip in the first frame this source runs.</summary>
		public bool playOnAwake { get; set; } = true;
		public AudioRolloffMode rolloffMode { get; set; }
		public float maxDistance { get; set; } = 500f;

		/// <summary>True while the clip plays (not paused) or a one-shot sound lasts.</summary>
		public bool isPlaying
		{
			get { return (playing && !paused) || oneShotRemaining > 0f; }
		}

		/// <summary>The playback position in seconds within the clip.</summary>
		public float time
		{
			get { return position; }
			set
			{
				position = Mathf.Clamp(value, 0f, currentClip != null ? currentClip.length : 0f);
				positionSet = true;
			}
		}

		/// <summary>
		/// Plays the clip: a paused source resumes, a playing one starts over unless time was set
		/// since, and a stopped one starts at time (0 after Stop or a new clip).
		/// </summary>
		public void Play()
		{
			if (currentClip == null || !CanPlay())
			{
				return;
			}
			if (playing && !paused && !positionSet)
			{
				position = 0f;
			}
			if (position >= currentClip.length)
			{
				position = 0f;
			}
			playing = true;
			paused = false;
			positionSet = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>Plays the clip over whatever plays, without changing clip or time.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null && CanPlay())
			{
				oneShotRemaining = Math.Max(oneShotRemaining, clip.length);
			}
		}

		bool CanPlay()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public void Pause()
		{
			if (playing)
			{
				paused = true;
			}
		}

		public void Stop()
		{
			playing = paused = false;
			position = 0f;
			oneShotRemaining = 0f;
		}

		protected internal override void EngineTick(float dt)
		{
			if (!awakeChecked)
			{
				awakeChecked = true;
				if (playOnAwake && enabled && !playing)
				{
					Play();
				}
			}
			if (!enabled)
			{
				if (playing || oneShotRemaining > 0f)
				{
					Stop();
				}
				return;
			}
			float step = Time.unscaledDeltaTime * Mathf.Abs(pitchValue);
			oneShotRemaining = Math.Max(0f, oneShotRemaining - step);
			if (!playing || paused)
			{
				return;
			}
			float length = currentClip != null ? currentClip.length : 0f;
			position += step;
			if (position >= length)
			{
				if (loop && length > 0f)
				{
					position %= length;
				}
				else if (loop)
				{
					position = 0f;
				}
				else
				{
					playing = false;
					position = 0f;
				}
			}
		}

		/// <summary>A copy starts silent, as a newly loaded object does (then playOnAwake applies).</summary>
		protected internal override void OnCloned(Object source)
		{
			playing = paused = positionSet = awakeChecked = false;
			position = 0f;
			oneShotRemaining = 0f;
		}
	}
}
