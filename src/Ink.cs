/*
 * An ink cloud that grows from scale 1 to 4 over 3 seconds and then destroys itself. Touching an
 * object with hostile FishStats on it or on an ancestor notifies the chase manager.
 */
using UnityEngine;

public class Ink : MonoBehaviour
{
	private const float DURATION = 3;
	private const float START_SIZE = 1;
	private const float END_SIZE = 4;

	private float m_timeLeft;

	// Use this for initialization
	void Start()
	{
		m_timeLeft = DURATION;
	}
	
	// Update is called once per frame
	void Update()
	{
		m_timeLeft -= Time.deltaTime;
		if(m_timeLeft < 0)
		{
			Destroy(gameObject);
			return;
		}

		// With 1.5 s left the fraction is 0.5, giving a size of 2.5.
		float size = Mathf.Lerp(START_SIZE, END_SIZE, 1 - (m_timeLeft/DURATION));
		transform.localScale = new Vector3(size, size, size);
	}

	void OnTriggerEnter(Collider coll)
	{
		var obj = coll.gameObject;
		var scared = obj.GetComponent<FishStats>();
		// Walks up the parents until a FishStats is found or the root is reached.
		while (scared == null && obj.transform.parent != null) {
			obj = obj.transform.parent.gameObject;
			scared = obj.GetComponent<FishStats>();
		}

		if (scared != null && scared.IsHostile) {
			GameObject.Find("Gameplay").GetComponent<ChaseMan>().InkHitChaser();
		}
	}
}
