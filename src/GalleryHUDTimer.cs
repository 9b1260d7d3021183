using UnityEngine;

/// <summary>
/// Deactivates the object once the deadline set by SetTime passes.
/// </summary>
public class GalleryHUDTimer : MonoBehaviour {
	public float m_timer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(m_timer >= 0.0f)
		{
			if(Time.time > m_timer)
			{
				gameObject.SetActive(false);
				// A negative value means the timer is disarmed.
				m_timer = -1.0f;
			}
		}
	}

	public void SetTime(float duration){
		m_timer = Time.time + duration;
	}
}
