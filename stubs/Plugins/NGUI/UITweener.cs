// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it advances its factor from 0 to 1
// (or back) over duration seconds of game time, hands each frame's factor to OnUpdate, and disables itself
// once it reaches the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	private float m_factor;
	private bool m_forward = true;

	/// <summary>
	/// Plays forward (0 to 1) or in reverse from where the tween is; a tween already at the end it plays
	/// toward starts over from the other end.
	/// </summary>
	public void Play(bool forward)
	{
		if (forward && m_factor >= 1f)
			m_factor = 0f;
		else if (!forward && m_factor <= 0f)
			m_factor = 1f;
		m_forward = forward;
		enabled = true;
	}

	/// <summary>
	/// Rewinds the tween to the start of its direction, without playing it.
	/// </summary>
	public void Reset()
	{
		m_factor = m_forward ? 0f : 1f;
	}

	/// <summary>
	/// Finds the tween of type T on the object, adding one if it has none, and plays it forward from the
	/// start over the given duration.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.m_forward = true;
		comp.m_factor = 0f;
		comp.enabled = true;
		return comp;
	}

	private void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		m_factor = Mathf.Clamp01(m_forward ? m_factor + step : m_factor - step);
		bool isFinished = m_forward ? m_factor >= 1f : m_factor <= 0f;
		OnUpdate(m_factor, isFinished);
		if (isFinished)
			enabled = false;
	}

	/// <summary>
	/// Applies the tween at the given factor (0 at the start, 1 at the end).
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);
}
