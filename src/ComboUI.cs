/*
 * Shows the player's current combo as "x" plus the count on this object's SpriteText once it
 * reaches SquidEat.ComboMin, and blanks the text below that. Each change in the count starts a
 * STAR_ANIM_TIME star scale interpolation.
 */
using UnityEngine;

public class ComboUI : MonoBehaviour
{
	private const float STAR_ANIM_TIME = 0.2f;
	
	private int m_lastCombo = 0;
	private bool m_doStarAnimation = false;
	private float m_starStartTime, m_starEndTime;
	private float m_starStartScale, m_starEndScale;
	private Transform m_starTransform;

	void Start()
	{
	}

	void Update()
	{
		SquidEat squidEat = FunGame.player.GetComponent<SquidEat>();

		int combo = squidEat.GetCurrentCombo();
		// m_lastCombo is not reset while the combo is below the minimum, so coming back to the
		// same count starts no new animation.
		if (combo >= squidEat.ComboMin)
		{
			GetComponent<SpriteText>().Text = "x" + combo;
			if (combo != m_lastCombo)
			{
				m_lastCombo = combo;
				m_doStarAnimation = true;
				m_starStartTime = Time.time;
				m_starEndTime = Time.time + STAR_ANIM_TIME;
				
				// Counts of 25 or more scale from 1 to 1.5, and smaller counts scale from 0.5 to
				// 1.
				if (combo >= 25)
				{
					m_starStartScale = 1f;
					m_starEndScale = 1.5f;
				}
				else
				{
					m_starStartScale = 0.5f;
					m_starEndScale = 1f;
				}
			}
		}
		else
		{
			GetComponent<SpriteText>().Text = string.Empty;
		}

		if (m_doStarAnimation)
		{
			// For example, 0.1 seconds in gives a fraction of 0.5, which for a small combo is a
			// scale of 0.75.
			float scale = Mathf.Lerp(m_starStartScale, m_starEndScale, (Time.time - m_starStartTime) / (m_starEndTime - m_starStartTime));
			if (Time.time > m_starEndTime)
			{
				m_doStarAnimation = false;
				m_starStartScale = 0f;
			}
		}
	}
}
