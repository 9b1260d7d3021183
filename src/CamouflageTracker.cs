/*
 * Tints a character's Appearance while it is inside a camouflage area and not disabled, and resets
 * the tint values when either condition ends. SetCamouflaged stores the colour and shading values
 * and then marks the area as entered. ClearCamouflaged marks it as left. Both of these, and the
 * IsDisabled setter, lead into UpdateEffect. UpdateEffect compares the wanted state with
 * isEffectActive, so ApplyEffect or ResetEffect runs only when the state changes. Update also
 * drives a test path from the two public inspector fields.
 */
using UnityEngine;
using Squid;
using static FenvaVel.Unity.Types;

public class CamouflageTracker : MonoBehaviour
{
	// Added for testing Camouflage
	public bool	TestCamouflage = false;
	public Color TestColour = Color.green;
	
	private FenvaVel.Unity.GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer> appearance;
	
	private bool isInCamouflageArea = false;
	private bool isDisabled = false;
	private bool isEffectActive = false;

	private Color color;
	private float pearlIntensity;
	private float rimIntensity;
	private float rimPower;
	
	/// <summary>
	/// This is the wanted effect state that UpdateEffect compares against isEffectActive.
	/// </summary>
	public bool IsInCamouflageSpot
	{
		get
		{
			return IsInCamouflageArea && !isDisabled;
		}
	}
	
	public bool IsDisabled
	{
		get {return isDisabled;}
		set
		{
			// Assigning the current value again does nothing.
			if (value != isDisabled)
			{
				isDisabled = value;
				UpdateEffect();
			}
		}
	}
	
	/// <summary>
	/// Values are stored before the area flag is set, because setting it can call ApplyEffect at
	/// once, which reads them. If the effect is already active, the new values are only stored and
	/// reach Appearance the next time the effect is applied.
	/// </summary>
	public void SetCamouflaged( Color color, float pearlIntensity, float rimIntensity, float rimPower )
	{
		this.color = color;
		this.pearlIntensity = pearlIntensity;
		this.rimIntensity = rimIntensity;
		this.rimPower = rimPower;
		
		IsInCamouflageArea = true;
	}
	
	public void ClearCamouflaged()
	{
		IsInCamouflageArea = false;
	}
		
	private void Awake()
	{
		// Get() on this monitor may return null, and ApplyEffect and ResetEffect both check for
		// that.
		appearance = new FenvaVel.Unity.GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer>(this);
	}
	
	// Added for testing Camouflage
	private bool triggeredTest = false;
	private void Update()
	{
		// While the test flag is on, this camouflages with TestColour unless an area is already
		// active. triggeredTest records that this path set it, so turning the flag off only clears
		// test camouflage.
		if (TestCamouflage && !IsInCamouflageArea)
		{
			const float pearlIntensity = 0.2f;
			const float rimIntensity = 0.9f;
			const float rimPower = 0.7f;
			SetCamouflaged(TestColour, pearlIntensity, rimIntensity, rimPower);
			
			triggeredTest = true;
		}
		else if (triggeredTest && !TestCamouflage)
		{
			ClearCamouflaged();
			triggeredTest = false;
		}
	}
	
	private bool IsInCamouflageArea
	{
		get {return isInCamouflageArea;}
		set
		{
			isInCamouflageArea = value;
			UpdateEffect();
		}
	}
	
	private void UpdateEffect()
	{
		if (IsInCamouflageSpot != isEffectActive)
		{
			if (IsInCamouflageSpot)
			{
				ApplyEffect();
			}
			else
			{
				ResetEffect();
			}
		}
	}
	
	private void ApplyEffect()
	{
		// The flag is set before the null check, so the state is tracked even when no Appearance
		// is found.
		isEffectActive = true;
		if (appearance.Get() != null)
		{
			// The tint is set to full intensity, and the eyes are left untinted.
			appearance.Get().TintIntensity = 1.0f;
			appearance.Get().TintColor = color;
			appearance.Get().TintEyeIntensity = 0.0f;
			appearance.Get().PearlIntensity = pearlIntensity;
			appearance.Get().RimIntensity = rimIntensity;
			appearance.Get().RimPower = rimPower;
		}
	}
	
	private void ResetEffect()
	{
		// This mirrors ApplyEffect, but the properties are reset instead of being given values.
		isEffectActive = false;
		if (appearance.Get() != null)
		{
			appearance.Get().TintIntensity.Reset();
			appearance.Get().TintEyeIntensity.Reset();
			appearance.Get().PearlIntensity.Reset();
			appearance.Get().RimIntensity.Reset();
			appearance.Get().RimPower.Reset();
		}
	}
}
