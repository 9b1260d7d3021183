using UnityEngine;

/// <summary>
/// The squid's eating reach: SquidEat asks for a left or right eat animation and SquidMove plays
/// it on the matching joint, clearing the request.
/// </summary>
public class Reach : MonoBehaviour
{
	public bool PlayEatLAnim;
	public bool PlayEatRAnim;

	public Transform EatJointL;
	public Transform EatJointR;
}
