/*
 * Delays and limits a TrailRenderer by frame counts at a fixed 30 frames per second. Start saves
 * the trail's time and sets it to 0 so nothing draws, and the time is restored after StartFrame
 * frames. After DurationFrames more frames, the trail is either cut to 0 or, with FadeOutOnEnd,
 * left to fade while the object is pinned in place. The timers use -1 for idle, StartEffect and
 * StopEffect restart or end the sequence, and DoEffect picks between them.
 */
using FenvaVel;
using UnityEngine;

public class TrailSequencer : MonoBehaviour
{
	private const float FrameRate = 1f / 30f;

	public int StartFrame = 0;
	public int DurationFrames = -1;
	public bool FadeOutOnEnd = true;

	private float startTime = -1f;
	private float durationTime = -1f;
	private float fadeOutTime = -1f;

	private float fadeOutTimeBackup = 0f;
	private Vector3 fadeOutPosition = Vector3.zero;

	public float StartCountdown = 0;
	public float DurationCountdown = 0;

	// Use this for initialization
	private void Start()
	{
		startTime = -1f;
		durationTime = -1f;
		fadeOutTime = -1f;

		TrailRenderer trail = base.gameObject.GetComponent<TrailRenderer>();
		if(trail != null)
		{
			fadeOutTimeBackup = trail.time;
			trail.time = 0;
		}

		StartEffect();
	}


	private TrailRenderer trailRender = null;

	private TrailRenderer GetTrail()
	{
		if(null != trailRender)
		{
			return trailRender;
		}

		trailRender = base.gameObject.GetComponent<TrailRenderer>();
		return trailRender;
	}


	// Update is called once per frame
	private void Update()
	{
		// Public copies of the countdowns, refreshed at the start of every Update.
		StartCountdown = startTime;
		DurationCountdown = durationTime;

		if(startTime >= 0f)
		{
			startTime -= Time.deltaTime;
			if (startTime <= 0f)
			{
				TrailRenderer trail = GetTrail();
				if(trail != null)
				{
					trail.time = fadeOutTimeBackup;
				}

				if (DurationFrames > 0)
					durationTime = DurationFrames * TrailSequencer.FrameRate;
			}
		}

		if(durationTime >= 0f)
		{
			durationTime -= Time.deltaTime;
			if(durationTime <= 0f)
			{
				TrailRenderer trail = GetTrail();
				if(trail != null)
				{
					if (this.FadeOutOnEnd == true)
					{
						// The fade lasts one restored trail time, so points laid before the end
						// have aged out by the time fadeOutTime goes negative.
						fadeOutTime = fadeOutTimeBackup;
						fadeOutPosition = base.gameObject.transform.position;
					} else {
						trail.time = 0f;
					}
				}
			}
		}

		if (this.FadeOutOnEnd == true && fadeOutTime >= 0f)
		{
			fadeOutTime -= Time.deltaTime;

			// this also stops the trails from dragging with the character
			base.gameObject.transform.position = fadeOutPosition;

			if(fadeOutTime < 0f) { 
				TrailRenderer trail = GetTrail();
				if(trail != null)
				{
					trail.time = 0f;
				}
			}
		}
	}

	public void StartEffect()
	{
		StartEffect( 0f );
	}

	public void StartEffect(float startTime)
	{
		durationTime = -1f;
		this.startTime = StartFrame * TrailSequencer.FrameRate;
		// A nonzero argument also hides the trail at once until the start delay runs out.
		if( 0f != startTime )
		{
			TrailRenderer trail = GetTrail();
			if (trail != null)
			{
				trail.time = 0f;
			}
		}
	}

	public void StopEffect()
	{
		startTime = -1f;
		// A durationTime of 0 makes the next Update end the trail through the same path as a timed
		// end.
		durationTime = 0f;
	}

	public void DoEffect(bool start)
	{
		DoEffect(start, 0f);
	}

	public void DoEffect(bool start, float startTime)
	{
		if (start == true)
		{
			StartEffect(startTime);
		} else {
			StopEffect();
		}
	}
}
