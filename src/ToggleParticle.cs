/*
 * Cycles a particle effect and a collider under toggleGameObject on and off on fixed timers, after
 * an optional prewarm delay. Start finds both components and loads the volcano clip. Update runs
 * the cycle and plays the clip when the effect turns on. PlayAudio builds a child AudioSource the
 * first time it is needed, and the FadeSound coroutine ramps its volume down when the effect turns
 * off.
 */
using FenvaVel;
using System.Collections;
using System.Collections.Generic;
using Squid.Nis;
using UnityEngine;
using Debug = FenvaVel.Debug;

public class ToggleParticle : MonoBehaviour, INeedsImmobilization
{
	public float offTime = 1f;
	public float onTime = 1f;
	public float prewarmTime = 0f;
	public GameObject toggleGameObject;

	private float m_timer = 0f;
	private float m_prewarmTimer = 0f;
	private bool m_on;
	private ParticleSystem toggleParticleSystem = null;
	private Collider toggleCollider = null;
	private AudioClip volcanoClip;
	private AudioSource volcanoSource;


	void Reset()
	{
		prewarmTime = 0f;
		offTime = 1f;
		onTime = 1f;
		toggleGameObject = null;
	}

	// Use this for initialization
	void Start ()
	{
		// m_on starts true and m_timer at 0, so the first tick flips to off and waits offTime
		// before the first on phase.
		m_on = true;
		toggleParticleSystem = (ParticleSystem)toggleGameObject.GetComponentInChildren(typeof(ParticleSystem));
		if (!toggleParticleSystem)
		{
			Debug.Error("You need to add a Particle System to " + gameObject.name + " located at: " + gameObject.transform.position);
		}

		toggleCollider = (Collider)toggleGameObject.GetComponentInChildren(typeof(Collider));
		if (!toggleCollider)
		{
			Debug.Error("You need to add a Collider to " + gameObject.name + " located at: " + gameObject.transform.position);
		}

		volcanoClip = Resources.Load("volcano") as AudioClip;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The prewarm timer grows only until it reaches prewarmTime and then stays there; with
		// prewarmTime 0 the toggling starts on the first frame.
		m_prewarmTimer += m_prewarmTimer < prewarmTime ? Time.deltaTime : 0f;
		if (m_prewarmTimer >= prewarmTime)
		{
			m_timer -= Time.deltaTime;
			if (m_timer < 0f)
			{
				// Toggle
				m_on = !m_on;
				// The new timer is the length of the phase just entered: onTime 1 and offTime 2
				// give one second on and two seconds off.
				m_timer = m_on ? onTime : offTime;

				toggleCollider.enabled = m_on;
			
				toggleParticleSystem.enableEmission = m_on;

				if (!m_on)
				{
					StartCoroutine("FadeSound");
					
				} else {
					
					// A fade still running would silence the sound started here.
					StopCoroutine("FadeSound");
					PlayAudio();
				}
			}
		}
	}
	
	
	void PlayAudio()
	{
		if (volcanoClip == null)
			return;
		
		if (volcanoSource == null)
		{
			GameObject audioObj = new GameObject("VolcanoAudio");
			audioObj.transform.parent = transform;
			audioObj.transform.localPosition = new Vector3(0f, 0f, -13f);
			
			volcanoSource = audioObj.AddComponent<AudioSource>();
			volcanoSource.loop = false;
			volcanoSource.playOnAwake = false;
			volcanoSource.clip = volcanoClip;
			volcanoSource.volume = 1f;
			volcanoSource.pitch = 1f;
			volcanoSource.rolloffMode = AudioRolloffMode.Linear;
			volcanoSource.maxDistance = 50.0f;
		}
		
		volcanoSource.volume = 1f;
		volcanoSource.Play();
	}
	
	IEnumerator FadeSound()
	{
		if (volcanoSource != null && volcanoSource.isPlaying == true)
		{
    		while (volcanoSource.volume > 0f)
			{
				// Volume drops by one per second of frame time, so a fade from 1 takes about a
				// second; it is set back to 1 after Stop so the next Play starts at full volume.
				volcanoSource.volume -= Time.deltaTime;
				yield return null;
			}
			volcanoSource.Stop();
			volcanoSource.volume = 1f;
		}
	}
}
