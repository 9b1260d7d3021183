/*
 * Drives a renderer's shader properties from inspector fields. Awake binds one parameter object
 * per shader property name, each with a cross-fade speed and, for some, a lambda that turns a
 * scalar into the colour, vector or scaled value the shader gets. Each frame Update runs the
 * per-effect methods, which pass nullable inspector values, held-key overrides and fixed glow
 * levels into those parameters. With no renderer nothing is bound, Update returns early and the
 * display properties return null.
 */
using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Contains appearance information for a single mesh/shader interface.
/// </summary>
[AddComponentMenu("Art/Appearance")]
public class Appearance : ShaderInterface
{
	#region Members

	// Smooth fade speeds in log^-1 seconds..
	private const float TintCrossFadeSpeed = 4.0f;
	/// <summary>
	/// Fog, tint, hypno and throb share a speed of 4, while hide fades four times slower at 1.
	/// </summary>
	private const float FogCrossFadeSpeed = 4.0f;
	private const float HideCrossFadeSpeed = 1.0f;
	private const float HypnoCrossFadeSpeed = 4.0f;
	private const float ThrobCrossFadeSpeed = 4.0f;
	/// <summary>
	/// Fixed levels sent to _GlowIntensity while the hypno or swim glow is on, rather than values
	/// taken from the inspector.
	/// </summary>
	private const float HypnoGlowIntensity = 2.0f;
	private const float SwimGlowIntensity = 1.3f;
	private const float GlowCrossFadeSpeed = 5.0f;
	/// <summary>
	/// Glow and bio fade fastest at 5, so their changes settle sooner than tint or fog.
	/// </summary>
	private const float BioCrossFadeSpeed = 5.0f;

	// Shader parameters..
	private Squid.Shader.Parameter<float, Color> shaderTintColor;
	private Squid.Shader.Parameter<float, Color> shaderTintEyeColor;
	private Squid.Shader.Parameter<float> shaderPearlIntensity;
	private Squid.Shader.Parameter<float> shaderRimIntensity;
	private Squid.Shader.Parameter<float> shaderRimPower;
	private Squid.Shader.Parameter<float> shaderFogIntensity;
	private Squid.Shader.Parameter<Color> shaderFogColor;
	private Squid.Shader.Parameter<float> shaderHideIntensity;
	private Squid.Shader.Parameter<float, Vector4> shaderHypnoEffect;
	private Squid.Shader.Parameter<float, Vector4> shaderThrobEffect;
	private Squid.Shader.Parameter<float> shaderGlowIntensity;
	private Squid.Shader.Parameter<float> shaderBioIntensity;

	/// <summary>
	/// These read-only views return null when Awake found no renderer, so callers must check before
	/// use.
	/// </summary>
	public Squid.Shader.IParameterDisplay ShaderTintColor { get { return this.shaderTintColor; } }
	public Squid.Shader.IParameterDisplay ShaderTintEyeColor { get { return this.shaderTintEyeColor; } }
	public Squid.Shader.IParameterDisplay ShaderPearlIntensity { get { return this.shaderPearlIntensity; } }
	public Squid.Shader.IParameterDisplay ShaderRimIntensity { get { return this.shaderRimIntensity; } }
	public Squid.Shader.IParameterDisplay ShaderRimPower { get { return this.shaderRimPower; } }
	public Squid.Shader.IParameterDisplay ShaderFogColor { get { return this.shaderFogColor; } }
	public Squid.Shader.IParameterDisplay ShaderFogIntensity { get { return this.shaderFogIntensity; } }
	public Squid.Shader.IParameterDisplay ShaderHideIntensity { get { return this.shaderHideIntensity; } }
	public Squid.Shader.IParameterDisplay ShaderBioIntensity { get { return this.shaderBioIntensity; } }
	public Squid.Shader.IParameterDisplay ShaderHypnoEffect { get { return this.shaderHypnoEffect; } }
	public Squid.Shader.IParameterDisplay ShaderThrobEffect { get { return this.shaderThrobEffect; } }
	public Squid.Shader.IParameterDisplay ShaderGlow { get { return this.shaderGlowIntensity; } }

	// These are the runtime/editor exposed parameters..

	public Color TintColor = Color.red;
	public Color TintEyeColor = Color.red;
	/// <summary>
	/// These fields can hold no value at all; each one is handed to its shader parameter unchanged,
	/// whether set or unset.
	/// </summary>
	public FenvaVel.Unity.Types.NullableFloat TintIntensity = new FenvaVel.Unity.Types.NullableFloat();
	public FenvaVel.Unity.Types.NullableFloat TintEyeIntensity = new FenvaVel.Unity.Types.NullableFloat();
	public FenvaVel.Unity.Types.NullableFloat PearlIntensity = new FenvaVel.Unity.Types.NullableFloat();

	public FenvaVel.Unity.Types.NullableFloat RimIntensity = new FenvaVel.Unity.Types.NullableFloat();
	public FenvaVel.Unity.Types.NullableFloat RimPower = new FenvaVel.Unity.Types.NullableFloat();

	public FenvaVel.Unity.Types.NullableFloat FogIntensity = new FenvaVel.Unity.Types.NullableFloat();
	public FenvaVel.Unity.Types.NullableFloat HideIntensity = new FenvaVel.Unity.Types.NullableFloat();
	public FenvaVel.Unity.Types.NullableFloat BioIntensity = new FenvaVel.Unity.Types.NullableFloat();

	public FenvaVel.Unity.Types.NullableBool HypnoEffect = new FenvaVel.Unity.Types.NullableBool();
	/// <summary>
	/// The hypno lambda reads these three fields each time it runs, so changes in the inspector
	/// show up in _HypnoVec without another Awake.
	/// </summary>
	public float HypnoStripeSpeed = 20.0f;
	public float HypnoThrobSpeed = 24.0f;
	public float HypnoStripeFreq = 1.0f;

	public FenvaVel.Unity.Types.NullableBool ThrobEffect = new FenvaVel.Unity.Types.NullableBool();
	/// <summary>
	/// The throb lambda puts these into x and y of _ThrobVec, leaves z at 0 and puts the faded
	/// amount in w.
	/// </summary>
	public float ThrobStripeFreq = 2.2f;
	public float ThrobStripeSpeed = 400.0f;

	public FenvaVel.Unity.Types.NullableBool HypnoGlow = new FenvaVel.Unity.Types.NullableBool();
	public FenvaVel.Unity.Types.NullableBool SwimGlow = new FenvaVel.Unity.Types.NullableBool();

	#endregion

	#region Methods

	// Awake is called when the script instance is being loaded.
	protected override void Awake()
	{
		// Call the base..
		base.Awake();

		// Make sure we have a renderer..
		if (this.renderer != null)
		{
			// Initialize the tinting..
			this.shaderTintColor = new Squid.Shader.Parameter<float, Color>(
				this, "_Color",
				Squid.Shader.UpdateFrequency.Dynamic, TintCrossFadeSpeed,
				(value, initial) => Color.Lerp(initial, this.TintColor, value)
			);

			// The faded scalar blends from the lambda's initial colour toward TintEyeColor: 0
			// keeps the initial colour, 0.5 gives the midpoint and 1 gives TintEyeColor.
			this.shaderTintEyeColor = new Squid.Shader.Parameter<float, Color>(
				this, "_EyeColor",
				Squid.Shader.UpdateFrequency.Dynamic, TintCrossFadeSpeed,
				(value, initial) => Color.Lerp(initial, this.TintEyeColor, value)
			);

			// Pearl controls..
			this.shaderPearlIntensity = new Squid.Shader.Parameter<float>(this, "_PearlIntensity", Squid.Shader.UpdateFrequency.Dynamic, TintCrossFadeSpeed);

			// Rim controls..
			this.shaderRimIntensity = new Squid.Shader.Parameter<float>(this, "_RimIntensity", Squid.Shader.UpdateFrequency.Dynamic, TintCrossFadeSpeed);
			// Rim power reuses the tint fade speed, so rim changes ease in at the same rate as
			// tint changes.
			this.shaderRimPower = new Squid.Shader.Parameter<float>(this, "_RimPower", Squid.Shader.UpdateFrequency.Dynamic, TintCrossFadeSpeed);

			// Fog controls..
			this.shaderFogColor = new Squid.Shader.Parameter<Color>(this, "_FogColor", Squid.Shader.UpdateFrequency.Dynamic);
			// The faded amount is scaled by the scene fog density, so 0.5 with a density of 0.02
			// sends 0.01 to the shader.
			this.shaderFogIntensity = new Squid.Shader.Parameter<float>(this, "_FogIntensity", Squid.Shader.UpdateFrequency.Dynamic, FogCrossFadeSpeed, (value, initial) => value * RenderSettings.fogDensity);

			// Hide controls..
			this.shaderHideIntensity = new Squid.Shader.Parameter<float>(this, "_HideIntensity", Squid.Shader.UpdateFrequency.Dynamic, HideCrossFadeSpeed);

			// Glow controls..
			this.shaderGlowIntensity = new Squid.Shader.Parameter<float>(this, "_GlowIntensity", Squid.Shader.UpdateFrequency.Dynamic, GlowCrossFadeSpeed);

			// Bio controls..
			this.shaderBioIntensity = new Squid.Shader.Parameter<float>(this, "_BioIntensity", Squid.Shader.UpdateFrequency.Dynamic, BioCrossFadeSpeed);

			// Hypno controls..
			this.shaderHypnoEffect = new Squid.Shader.Parameter<float, Vector4>(
				this, "_HypnoVec",
				Squid.Shader.UpdateFrequency.Dynamic, HypnoCrossFadeSpeed,
				(value, initial) => value > 0.0f ? new Vector4(this.HypnoStripeFreq, this.HypnoStripeSpeed, this.HypnoThrobSpeed, value) : Vector4.zero
			);

			// Throb controls..
			this.shaderThrobEffect = new Squid.Shader.Parameter<float, Vector4>(
				this, "_ThrobVec",
				Squid.Shader.UpdateFrequency.Dynamic, ThrobCrossFadeSpeed,
				(value, initial) => value > 0.0f ? new Vector4(this.ThrobStripeFreq, this.ThrobStripeSpeed, 0, value) : Vector4.zero
			);
		}
	}

	// Resets to initial settings..
	protected override void Reset()
	{
		// Call the base..
		base.Reset();

		// Reset all defaults..
		this.TintColor = Color.red;
		// Only some fields return to their defaults here; eye tint, pearl, rim, bio, throb and
		// swim glow keep their current values.
		this.TintIntensity.Reset();
		this.FogIntensity.Reset();
		this.HideIntensity.Reset();
		this.HypnoEffect.Reset();
		// Reset writes 150, 250 and 21, which differ from the field initializers of 20, 24 and 1.
		this.HypnoStripeSpeed = 150.0f;
		this.HypnoThrobSpeed = 250.0f;
		this.HypnoStripeFreq = 21.0f;
		this.HypnoGlow.Reset();
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Call the base..
		base.Update();

		// Without a renderer Awake made no shader parameters, so there is nothing to update..
		if (this.shaderTintColor == null)
		{
			// Every parameter is created in the same branch of Awake, so a null tint parameter
			// means all of them are null.
			return;
		}

		// Update again..
		this.UpdateTintValues();
		// Each method handles its own parameter, so the order of these calls does not change the
		// result.
		this.UpdateFogValues();
		this.UpdateHideValues();
		this.UpdateHypnoValues();
		this.UpdateThrobValues();
		this.UpdateGlowValues();
		this.UpdateBioValues();
	}

	// Updates tinting values..
	private void UpdateTintValues()
	{
		if (this.TintIntensity.HasValue)
		{
			this.TintIntensity = this.TintIntensity.Value;
		}

		this.shaderTintColor.Set(this.TintIntensity);

		if (this.TintEyeIntensity.HasValue)
		{
			this.TintEyeIntensity = this.TintEyeIntensity.Value;
		}

		this.shaderTintEyeColor.Set(this.TintEyeIntensity);

		if (this.PearlIntensity.HasValue)
		{
			this.PearlIntensity = this.PearlIntensity.Value;
		}

		this.shaderPearlIntensity.Set(this.PearlIntensity);

		if (this.RimIntensity.HasValue)
		{
			this.RimIntensity = this.RimIntensity.Value;
		}

		this.shaderRimIntensity.Set(this.RimIntensity);

		if (this.RimPower.HasValue)
		{
			this.RimPower = this.RimPower.Value;
		}

		this.shaderRimPower.Set(this.RimPower);
	}

	// Handles fog..
	private void UpdateFogValues()
	{
		if (this.FogIntensity.HasValue)
		{
			// The clamped value is stored back in the field, so an entry of 1.7 becomes 1 and -0.2
			// becomes 0 in the inspector too.
			this.FogIntensity = Mathf.Clamp01(this.FogIntensity.Value);
		}

		this.shaderFogIntensity.Set(this.FogIntensity);
		// The fog colour is read from RenderSettings every frame, so the shader follows changes to
		// the scene fog colour.
		this.shaderFogColor.Set(RenderSettings.fogColor);
	}

	// Handles hide..
	private void UpdateHideValues()
	{
		if (this.HideIntensity.HasValue)
		{
			// Hide is clamped to the 0 to 1 range and written back, the same way as fog.
			this.HideIntensity = Mathf.Clamp01(this.HideIntensity.Value);
		}

		this.shaderHideIntensity.Set(this.HideIntensity);
	}

	// Handles hypno..
	private void UpdateHypnoValues()
	{
		bool isHypno = Input.GetKey(KeyCode.H);
		// Holding H with no value set stores false, so after the key is released the expression
		// below takes the stored false and sends 0 instead of null.
		if (isHypno && !this.HypnoEffect.HasValue) this.HypnoEffect = false;

		// If the field has a value or H is held, this sends 1 when either is on and 0 otherwise;
		// with neither, it sends null. For example, H held gives 1, and the lambda then packs the
		// faded value into w.
		this.shaderHypnoEffect.Set(this.HypnoEffect.HasValue || isHypno ? this.HypnoEffect.Value || isHypno ? 1.0f : 0.0f : (float?)null);
	}

	// Handles throb..
	private void UpdateThrobValues()
	{
		bool isThrob = Input.GetKey(KeyCode.T);
		// This works the same way as hypno, but with the T key and the throb field.
		if (isThrob && !this.ThrobEffect.HasValue) this.ThrobEffect = false;

		this.shaderThrobEffect.Set(this.ThrobEffect.HasValue || isThrob ? this.ThrobEffect.Value || isThrob ? 1.0f : 0.0f : (float?)null);
	}

	// Handles glow..
	private void UpdateGlowValues()
	{
		bool isHypnoGlow = Input.GetKey(KeyCode.G);
		if (isHypnoGlow && !this.HypnoGlow.HasValue) this.HypnoGlow = false;

		bool isSwimGlow = Input.GetKey(KeyCode.S);
		if (isSwimGlow && !this.SwimGlow.HasValue) this.SwimGlow = false;

		// Each glow source gives its fixed level when on, 0 when off, and null when it has no
		// value and its key is not held.
		float? intensityHypnoGlow = this.HypnoGlow.hasValue || isHypnoGlow ? this.HypnoGlow.Value || isHypnoGlow ? HypnoGlowIntensity : 0.0f : (float?)null;
		float? intensitySwimGlow = this.SwimGlow.hasValue || isSwimGlow ? this.SwimGlow.Value || isSwimGlow ? SwimGlowIntensity : 0.0f : (float?)null;

		// When both sources give a value the larger wins, so hypno 2.0 with swim 1.3 sends 2.0;
		// otherwise whichever one has a value is used, or null if neither does.
		float? intensity = intensityHypnoGlow.HasValue && intensitySwimGlow.HasValue ? Mathf.Max(intensityHypnoGlow.Value, intensitySwimGlow.Value) : intensityHypnoGlow.HasValue ? intensityHypnoGlow.Value : intensitySwimGlow;
		this.shaderGlowIntensity.Set(intensity);
	}

	// Handles bio..
	private void UpdateBioValues()
	{
		// Bio is passed on without the clamping used for fog and hide.
		this.shaderBioIntensity.Set(this.BioIntensity);
	}

	#endregion
}
