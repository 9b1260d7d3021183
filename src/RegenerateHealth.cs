using UnityEngine;

/// <summary>
/// Every member of this class has an empty body.
/// </summary>
public class RegenerateHealth : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
    void ResetBubblesAboveIndex( int index )
    {
    }

	void IncrementSize()// does nothing
	{
	}

	void Died()//doesnt seem to do anything
	{
	}
	
	public void HitEndOfLevel()// doenst seem to do anything as well
	{
	}
}
