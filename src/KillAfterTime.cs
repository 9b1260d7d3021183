using UnityEngine;

/// <summary>
/// Kills an object after a certain time.
/// </summary>
public class KillAfterTime : MonoBehaviour
{
	public float m_duration;
	float? m_dieTime;

	void OnEnable()
	{
		// The deadline is set only once per enable, and OnDisable clears it, so each re-enable
		// restarts the full duration.
		if (!this.m_dieTime.HasValue)
			this.m_dieTime = Time.time + this.m_duration;
	}

	void OnDisable()
	{
		this.m_dieTime = null;
	}

	void Update()
	{
		// The object is deactivated rather than destroyed, which lets it be reused.
		if (this.m_dieTime.HasValue && Time.time >= this.m_dieTime.Value)
			this.gameObject.SetActive(false);
	}
}
