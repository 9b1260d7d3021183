using UnityEngine;

/// <summary>
/// Apply the given scroll list to all the child buttons of this object
/// </summary>
[AddComponentMenu("UI/Apply Scroll List To Buttons")]
public class ApplyScrollListToButtons : MonoBehaviour
{
    /// <summary>
    /// Scroll list to apply...
    /// </summary>
    public UIScrollList ScrollList;


	// Use this for initialization
	void Start ()
    {
	}
}
