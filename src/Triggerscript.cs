/*
 * On trigger entry, crossfades to an animation, spawns a copy of the VFX and plays a sound, then
 * starts a cooldown; Update keeps an idle animation playing and counts the cooldown down.
 */
using UnityEngine;

public class Triggerscript : MonoBehaviour
{
	public Animation m_animationController;
	public string m_animationTriggered = string.Empty;
	public string m_idleAnimation = string.Empty;
	public AudioClip m_soundClip;
	public GameObject m_triggerVFX;
	/// <summary>
	/// With the default of infinity the timer is never decremented, so the trigger fires only once.
	/// </summary>
	public float m_triggerCooldown = float.PositiveInfinity;
	private float m_triggerCooldownTimer = 0f;

	public void OnTriggerEnter(Collider other)
	{
		if(m_triggerCooldownTimer <= 0)
		{
			if(m_animationController != null && !string.IsNullOrEmpty(m_animationTriggered))
			{
				m_animationController.CrossFade(m_animationTriggered, .3f);
			}
			if(m_triggerVFX != null)
			{
				GameObject.Instantiate(m_triggerVFX, transform.position, transform.rotation);
			}
			if(m_soundClip != null)
			{
				audio.PlayOneShot(m_soundClip);
			}
			m_triggerCooldownTimer = m_triggerCooldown;
		}
	}

	public void Update()
	{
		if(!string.IsNullOrEmpty(m_idleAnimation) && 
           !m_animationController.isPlaying)
		{
			m_animationController.Play(m_idleAnimation);
		}
		if(m_triggerCooldownTimer != float.PositiveInfinity)
		{
			m_triggerCooldownTimer -= Time.deltaTime;
		}
	}
}
