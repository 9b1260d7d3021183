/*
 * Drives the unviewed-count badge. While the gallery's dirty count is positive, the circle and
 * number are shown, and each change of the count restarts a pulse that scales the circle from 1 to
 * 1+GROW_SCALE over GROW_TIME. At zero both are hidden.
 */
using UnityEngine;

public class GalleryUpdateDirtyCount : MonoBehaviour {
	public GameObject circle;
	public GameObject number;
	private int m_lastDirtyCount;
	private float GROW_TIME = 0.5f;
	private float GROW_SCALE = 1.0f;
	private float m_startAnimTime;
	private float m_endAnimTime;
	
	void Awake()
	{
		m_lastDirtyCount = 0;
		m_startAnimTime = -1.0f;
		m_endAnimTime = -1.0f;
	}

	void Update()
	{
		int dirtyCount = 0;
		if(FunGame.gallery != null){
			dirtyCount = FunGame.gallery.GetDirtyCount();
		}

		if(dirtyCount > 0)
		{
			circle.SetActive(true);
			
			if(Time.time > m_startAnimTime && Time.time < m_endAnimTime)
			{
				// For example, 0.25 s into the 0.5 s pulse gives progress 0.5 and a scale of 1.5
				// in x and y.
				float progress = (Time.time - m_startAnimTime)/GROW_TIME;
				
				float scale = 1.0f + GROW_SCALE * progress;
				
				circle.transform.localScale = new Vector3(scale, scale, 1.0f);
			}else if(Time.time > m_endAnimTime){
				circle.transform.localScale = Vector3.one;
			}
			
			number.SetActive(true);
			number.GetComponent<SpriteText>().Text = string.Empty + dirtyCount; 
			
			if(dirtyCount != m_lastDirtyCount)
			{
				m_startAnimTime = Time.time;
				m_endAnimTime = Time.time + GROW_TIME;
			}
			
			m_lastDirtyCount = dirtyCount;
		}else{
			m_lastDirtyCount = 0;
			circle.SetActive(false);
			number.SetActive(false);
		}
	}
}
