using UnityEngine;

/// <summary>
/// The level's dark glow; the last one awake is reachable through instance.
/// </summary>
public class DarkGlowController : MonoBehaviour
{
	public static DarkGlowController instance;

	/// <summary>
	/// Transparency of the glow material (0 hides the glow).
	/// </summary>
	public float currTransparencyMat;

	void Awake()
	{
		instance = this;
	}
}
