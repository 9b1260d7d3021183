/*
 * Sums the food registered and eaten for one area and destroys the assigned ResetTimer once eaten
 * food reaches PercentForStar percent of the registered total. In Start it registers with the
 * encounter manager, which uses SetCurrent to mark it current or not.
 */
using UnityEngine;

[AddComponentMenu("Encounter/Frenzy Tracker")]
public class FrenzyTracker : MonoBehaviour
{
	public float PercentForStar = 100;
	
	public ResetTimer Timer;
	private float m_maxFood;
	private float m_currentFood;
	private bool m_isCurrent;
	
	void Reset()
	{
		PercentForStar = 100;
		Timer = null;
	}
	
	void Awake()
	{
		m_currentFood = 0f;
		m_maxFood = 0f;
		m_isCurrent = false;
	}
	
	void Start()
	{
		FunGame.encounterManager.RegisterFrenzyTracker( this );
	}
	
	public void SetCurrent( bool current )
	{
		m_isCurrent = current;
		if ( current )
		{
			UpdateGUI();
		}
	}
	
	public void RegisterFood( float value )
	{
		m_maxFood += value;
	}
	
	public void EatFood( float value )
	{
		m_currentFood += value;
		// With PercentForStar 80 and 20 food registered, the star comes at 16 eaten; when nothing
		// is registered, the threshold is 0.
		if ( m_currentFood >= ( PercentForStar / 100f ) * m_maxFood )
		{
			//Earned the star!
			StarAchieved();
		}

		UpdateGUI();
	}
	
	void StarAchieved()
	{
		//Do timer stuff
		if ( Timer )
		{
			Destroy( Timer );
		}
		
	}

	public void UpdateGUI()
	{
		if ( m_isCurrent && m_maxFood > 0 )
		{
		}
	}
}
