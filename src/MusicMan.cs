using System.Collections.Generic;
using UnityEngine;

using Squid.Audio;

using Debug = FenvaVel.Debug;

/// <summary>
/// Plays music by type on this object's AudioSource at the music volume of AudioSettings. Every
/// PlayMusic call adds a request; the request with the highest priority plays (the latest one among
/// equals), and stopping it, or a track that doesn't loop reaching its end, falls back to the next
/// request, which continues from where it was interrupted.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicMan : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// The music this object can play, one entry per type.
	/// </summary>
	public MusicData[] Music = new MusicData[0];

	/// <summary>
	/// Type played looping at the lowest priority when the scene starts; empty plays nothing. A level
	/// whose main music PlayMusicAfterNIS starts (after its intro NIS ends) leaves it empty.
	/// </summary>
	public string StartMusic = string.Empty;

	/// <summary>
	/// Seconds over which a track that doesn't loop fades out before its end.
	/// </summary>
	public float FadeoutTime = 1f;

	/// <summary>
	/// Requests not yet stopped or finished, in the order they were made.
	/// </summary>
	private List<KeyValuePair<MusicHandle, MusicRequest>> requests = new List<KeyValuePair<MusicHandle, MusicRequest>>();

	private MusicChannel current = null;
	private bool fading = false;

	#endregion Fields

	#region Accessors

	/// <summary>
	/// The channel playing now; a channel without a request while nothing plays.
	/// </summary>
	public MusicChannel Current
	{
		get
		{
			if (current == null)
			{
				current = new MusicChannel(audio);
			}
			return current;
		}
	}

	private float MusicVolume
	{
		get { return AudioSettings.instance != null ? AudioSettings.instance.MusicVolume : 1f; }
	}

	#endregion Accessors

	void Start()
	{
		if (!string.IsNullOrEmpty(StartMusic))
		{
			PlayMusic(StartMusic, true, MusicData.PriorityMin);
		}
	}

	void Update()
	{
		float volume = MusicVolume;
		MusicChannel channel = Current;
		if (channel.Request != null && channel.RequiresFadeout(FadeoutTime))
		{
			fading = true;
			float remaining = channel.Clip.length - channel.Source.time;
			volume *= FadeoutTime > 0f ? Mathf.Clamp01(remaining / FadeoutTime) : 0f;
		}
		else if (fading)
		{
			// A track that was fading and has stopped playing has reached its end.
			fading = false;
			if (!channel.IsPlaying)
			{
				Finish();
			}
		}
		Current.Volume = volume;
	}

	#region Control

	/// <summary>
	/// Requests the music of the given type. Priorities are kept within MusicData's range, so a
	/// caller asking for more (int.MaxValue) gets PriorityMax and, being the latest, plays over the
	/// rest. Returns null when this object has no music of that type.
	/// </summary>
	public MusicHandle PlayMusic(string type, bool loop, int priority)
	{
		MusicData data = null;
		foreach (MusicData music in Music)
		{
			if (music != null && music.Type == type)
			{
				data = music;
				break;
			}
		}
		if (data == null)
		{
			Debug.Warning("MusicMan '" + name + "' has no music of type '" + type + "'!");
			return null;
		}

		MusicRequest request = new MusicRequest(data, loop, Mathf.Clamp(priority, MusicData.PriorityMin, MusicData.PriorityMax));
		MusicHandle handle = new MusicHandle();
		requests.Add(new KeyValuePair<MusicHandle, MusicRequest>(handle, request));
		Refresh();
		return handle;
	}

	/// <summary>
	/// Withdraws the request; a handle already stopped or finished (or null) is ignored.
	/// </summary>
	public void StopMusic(MusicHandle handle)
	{
		if (handle == null)
		{
			return;
		}
		int index = requests.FindIndex(r => r.Key == handle);
		if (index >= 0)
		{
			requests.RemoveAt(index);
			Refresh();
		}
	}

	/// <summary>
	/// Drops the request whose track has ended, so its next play starts from the beginning.
	/// </summary>
	private void Finish()
	{
		MusicRequest request = Current.Request;
		requests.RemoveAll(r => r.Value == request);
		Current.End();
		request.Data.Time = 0f;
		current = new MusicChannel(audio);
		Refresh();
	}

	/// <summary>
	/// Switches the AudioSource to the request with the highest priority, if it isn't playing it.
	/// </summary>
	private void Refresh()
	{
		MusicRequest top = null;
		foreach (KeyValuePair<MusicHandle, MusicRequest> r in requests)
		{
			if (top == null || r.Value.Priority >= top.Priority)
			{
				top = r.Value;
			}
		}

		if (Current.Request == top)
		{
			return;
		}

		Current.End();
		fading = false;
		current = top != null ? new MusicChannel(audio, top) : new MusicChannel(audio);
		current.Volume = MusicVolume;
		current.Play();
	}

	#endregion Control
}
