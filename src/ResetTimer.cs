using UnityEngine;

public class ResetTimer : MonoBehaviour
{
	/// <summary>
	/// The reset fires NIS_TIME + FADE_TIME = 2 seconds after the deadline.
	/// </summary>
	const float FADE_TIME = 0.5f; //should match FadeOutEffect duration
	const float NIS_TIME = 1.5f; //how long ?'s hang over target
	public bool WaitForGo; //wait for a go signal before starting
	public float TimeBeforeReset; //how long to wait before death reset hits
	private float m_resetTime;
	private GameObject m_fadeObject;
	private NisManager m_nisManager;

	// Use this for initialization
	void Start()
	{
		if ( WaitForGo )
		{
			// -1 disables the countdown until Go arrives from a GoTrigger broadcast.
			m_resetTime = -1;
		}
		else
		{
			m_resetTime = Time.time + TimeBeforeReset;
		}
		m_fadeObject = null;
		m_nisManager = FenvaVel.Unity.GameObjUtil.GetComponent<NisManager>( "Nis Manager" );
	}
	
	void Go()
	{
		m_resetTime = Time.time + TimeBeforeReset;
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( m_resetTime < 0 )
		{
			return;
		}
		
		if ( Time.time < m_resetTime )
		{
		}
		
		// This starts the fail animation once; the NIS flag blocks repeats.
		if ( Time.time > m_resetTime && !m_nisManager.NisActive )
		{
			m_nisManager.NisActive = true;
			FunGame.player.GetComponent<SquidMove>().PlayFailAnimation();
		}
		
		if ( Time.time >= m_resetTime + NIS_TIME && m_fadeObject == null )
		{
			m_fadeObject = Instantiate( Resources.Load( "ScreenFX/FadeToBlack" ), Camera.main.transform.position + Vector3.forward, Quaternion.identity ) as GameObject;
		}
		
		// Runs once: the deadline is then cleared, so the timer waits for the next Go.
		if ( Time.time >= m_resetTime + NIS_TIME + FADE_TIME )
		{
			//Reset squid back to last checkpoint
			FunGame.encounterManager.ResetEncounter();
			
			Destroy( m_fadeObject );
			m_nisManager.NisActive = false;
			m_resetTime = -1;
		}
	}
}
