using UnityEngine;

/// <summary>
/// Represents a scroll list that will add a parallax scolling effect
/// </summary>
public class ParallaxMenu : MonoBehaviour
{
	/// <summary>
	/// Scroll list we are tracking
	/// </summary>
	public GameObject ScrollList;

	/// <summary>
	/// How much to scale the horizontal movement of the scroll list
	/// </summary>
	public float Scale;

	/// <summary>
	/// How much to offset the horizontal movement of the scroll list
	/// </summary>
	public float Offset;

	/// <summary>
	/// Local variable for the transform
	/// </summary>
	private Transform m_track = null;


	// Use this for initialization
	void Start ()
    {
		// Get the track
		m_track = ScrollList.transform.FindChild("Mover");
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
