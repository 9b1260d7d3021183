/*
 * Switches animated children on and off by their distance from the main camera's LookAtTarget.
 * Awake collects the active direct children that have an Animation in their hierarchy and finds
 * the target once. Each frame every Child wrapper works out the desired state from Mode and calls
 * SetActive only when that state changes. If no target was found, every tracked child is turned
 * off.
 */
using UnityEngine;
using System.Collections.Generic;

using FenvaVel.Unity.Editor;

/// <summary>
/// Disables children when they are off screen..
/// </summary>
[AddComponentMenu("Art/OffscreenDisabler")]
public class OffscreenDisabler : MonoBehaviour
{
	public enum DisableMode
	{
		WhenOffscreen,
		Never,
		Always
	}

	public DisableMode Mode = DisableMode.WhenOffscreen;
	
	private class Child
	{
		private readonly OffscreenDisabler disabler;
		private readonly Transform child;
		/// <summary>
		/// Holds the last state this wrapper applied, so a child switched on or off elsewhere is
		/// not noticed here.
		/// </summary>
		private bool enabled = true;

		public Child( OffscreenDisabler disabler, Transform child, bool enabled )
		{
			this.disabler = disabler;
			this.child = child;
			this.enabled = enabled;
		}
		
		public void Update( LookAtTarget lookAtTarget )
		{
			bool shouldEnable = false;

			if( lookAtTarget != null )
			{
				switch( this.disabler.Mode )
				{
					case DisableMode.WhenOffscreen:
					{
						Vector3 delta = lookAtTarget.transform.position - this.child.transform.position;
						// Depth is dropped, so only the x and y offset counts; the z position only
						// affects the frustum width.
						delta.z = 0f;
						
						float distToFrustrum = lookAtTarget.GetFrustrumWidth( this.child.transform.position.z ) + this.disabler.MaxObjectRadius;
						// A disabled child must come closer to return than an enabled one may
						// drift before it leaves. With a width of 30, a radius of 20 and a buffer
						// of 10, an enabled child turns off at a distance of 60 or more, and a
						// disabled one returns below 55.
						float conditionedMoveBuffer = distToFrustrum + ( this.enabled ? this.disabler.MoveOffscreenBuffer : this.disabler.ReturnOnscreenBuffer );
						
						shouldEnable = ( delta.sqrMagnitude < ( conditionedMoveBuffer * conditionedMoveBuffer ) );
						break;
					}
					case DisableMode.Never:
					{
						shouldEnable = true;
						break;
					}
					case DisableMode.Always:
					{
						shouldEnable = false;
						break;
					}
					default:
					{
						FenvaVel.Debug.Error( "Unhandled disable mode '" + this.disabler.Mode + "'!" );
						break;
					}
				}
			}
			
			// Distance?
			if( shouldEnable != this.enabled )
			{
				this.child.gameObject.SetActive( shouldEnable );
				
				this.enabled = shouldEnable;				
			}
		}
	}
	
	public float MaxObjectRadius = 20.0f;
	public float MoveOffscreenBuffer = 10.0f;
	/// <summary>
	/// Half the move buffer, which gives the gap that stops children flickering on and off near the
	/// edge.
	/// </summary>
	public float ReturnOnscreenBuffer { get{ return this.MoveOffscreenBuffer * 0.5f; } }

	private LookAtTarget lookAtTarget = null;
	
	private readonly List<Child> children = new List<Child>();
	
	// Awake is called when the script instance is being loaded
	void Awake()
	{
		// Iterate and add valid children..
		foreach( Transform child in this.transform )
		{
			// Valid child?
			if( child.gameObject.active && child.GetComponentInChildren< Animation >() )
			{
				// Only children that are active here are tracked, so each wrapper starts with its
				// enabled flag set to true.
				this.children.Add( new Child( this, child, child.gameObject.active ) );
			}
		}
		
		// Get target..
		this.lookAtTarget = FenvaVel.Unity.GameObjUtil.GetComponent< LookAtTarget >( Camera.main );
	}
	
	// Update is called once per frame
	void Update()
	{
		// Iterate children..
		foreach( Child child in this.children )
		{
			child.Update( this.lookAtTarget );
		}
	}
}
