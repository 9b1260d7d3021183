/*
 * Describes music pieces and plays them on a Unity AudioSource. MusicData holds a clip, a type
 * string, a priority and a resume time. MusicRequest bundles that data with fixed looping and
 * priority choices. MusicChannel binds one AudioSource to one request and drives Play, Pause,
 * Resume and End. End saves the source's position into the request's MusicData and Play seeks to
 * it, so a piece that is ended and later replayed continues where it stopped.
 */
using System;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;

using Debug = FenvaVel.Debug;

namespace Squid.Audio {
	public class MusicHandle {

		
	}

	/// <summary>
	/// Data about a piece of music: stores music clip, and cues for playback
	/// </summary>
	[Serializable] public class MusicData {

		/// <summary>
		/// Inclusive bounds for Priority, 0 to 15.
		/// </summary>
		public const int PriorityMin = 0;
		public const int PriorityMax = 15;

		public MusicData() {}

		public MusicData( string type, AudioClip clip ) {
			this.Type = type;
			this.Clip = clip;
		}


		#region Fields

		public AudioClip Clip = null;
		public string Type = string.Empty;
		public int Priority = 0;

		/// <summary>
		/// Playback position in seconds; End writes it and Play seeks to it, so it starts at 0.
		/// </summary>
		float time = 0f;

		#endregion Fields

		#region Accessors

		public float Time { get { return time; } set { time = value; } }

		#endregion Accessors
	}

	public class MusicRequest {

		public MusicRequest( MusicData data, bool looping, int priority ) {
			this.Data = data;
			this.Looping = looping;
			this.Priority = priority;
		}

		#region Fields

		public readonly MusicData Data = null;
		public readonly bool Looping = false;
		public readonly int Priority = 0;

		#endregion Fields
	}

	/// <summary>
	/// A music track. Can also be null, if nothing is playing
	/// </summary>
	public class MusicChannel {

		public MusicChannel( AudioSource source ) {
			Debug.Assert( source != null, "No Audio Source!" );
			this.Source = source;
		}

		/// <summary>
		/// A channel built by the other constructor has no Request, so Play and Resume leave its
		/// source untouched.
		/// </summary>
		public MusicChannel( AudioSource source, MusicRequest request ) {
			Debug.Assert( source != null, "No Audio Source!" );
			Debug.Assert( request != null, "No Music Request!" );
			this.Source = source;
			this.Request = request;
		}

		#region Fields

		public readonly AudioSource Source = null;
		public readonly MusicRequest Request = null;

		bool paused = false;

		#endregion Fields

		#region Accessors

		public AudioClip Clip { get { return Source != null ? Source.clip : null; } }

		public bool IsPlaying { get { return Source != null ? Source.isPlaying : false; } }

		/// <summary>
		/// Formats as position/length with two decimals, for example "12.35/180.00", or "None"
		/// without a source.
		/// </summary>
		public string PlayTime { get { return Source != null ? string.Format("{0:0.00}/{1:0.00}",Source.time,Source.clip != null ? Source.clip.length : 0f) : "None"; } }
		public float Volume { get { return Source != null ? Source.volume : 0f; }  set { if (Source != null) Source.volume = value; } }

		#endregion Accessors

		/// <summary>
		/// Check if there is less than time remaining.
		/// </summary>
		public bool RequiresFadeout( float fadeoutTime ) {
			// True only for a non-looping source that is playing and within fadeoutTime of the
			// clip end; with a 120 s clip and a fadeout of 5 it becomes true at 115 s.
			return Source != null && Source.loop == false && Source.isPlaying && Source.time >= Source.clip.length-fadeoutTime;
		}

		#region Control

		public void Pause() {
			Debug.Assert( Source != null, "No Audio Source!" );
			// paused is set only when a pause was actually issued, which is what gates Resume.
			if (paused == false && Source != null && Source.isPlaying) {
				Source.Pause();
				paused = true;
			}
		}

		public void Resume() {
			Debug.Assert( Source != null, "No Audio Source!" );
			// Source.Play after a Pause continues from the paused point; paused is cleared either
			// way.
			if (Source != null && Request != null && Request.Data != null && paused) {
				Source.Play();
			}
			paused = false;
		}

		public void Play() {
			Debug.Assert( Source != null, "No Audio Source!" );
			if (Source != null && Request != null && Request.Data != null) {
				Source.clip = Request.Data.Clip;
				// Seeks to the stored Time, so a piece resumes where End last saved it.
				Source.time = Request.Data.Time;
				Source.loop = Request.Looping;
				Source.Play();
			}
			paused = false;
		}

		public void End() {
			Debug.Assert( Source != null, "No Audio Source!" );
			if (Source != null) {
				if (Request != null && Request.Data != null) {
					Request.Data.Time = Source.time; // keep current playback point stored
				}
				Source.clip = null;
				Source.Stop();
			}
			paused = false;
		}

		#endregion Control

		/// <summary>
		/// Returns debug string.
		/// </summary>
		public override string ToString() {
			if (Source == null) return "Null AudioSource";
			if (Source.clip == null) return "Null AudioClip";
			if (Request == null) return "Null MusicRequest";
			if (Request.Data == null) return "Null MusicData";

			return string.Format( "{0}(playing={1})", Source.clip.name, Source.isPlaying );
		}
	}
}
