using UnityEngine;

/// <summary>
/// Scales the object linearly from StartSize once Grow is called. With SizePerSecond 0.5 and
/// StartSize 1, the scale is 2 after 2 s.
/// </summary>
public class GalleryCountGrower : MonoBehaviour {
	private float m_startTime;

	public float SizePerSecond;
	public float StartSize;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// A zero start time means Grow has not been called.
		if(m_startTime > 0.0f){
			float val = SizePerSecond * (Time.time - m_startTime) + StartSize;
			transform.localScale = new Vector3(val, val, val);
		}
	}

	public void Grow(){
		m_startTime = Time.time;
	}
}
