using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Contains death appearance information for a single mesh/shader interface.
/// </summary>
[AddComponentMenu("Art/DeathAppearance")]
public class DeathAppearance : ShaderInterface
{
	#region Members

	// Smooth fade speeds in log^-1 seconds..
	private const float DeathCrossFadeSpeed = 10.0f;

	// Shader parameters..
	private Squid.Shader.Parameter<float> shaderDeathIntensity;

	public Squid.Shader.IParameterDisplay ShaderDeath { get { return this.shaderDeathIntensity; } }

	// These are the runtime/editor exposed parameters..
	public bool Dead = false;
	public float DeathIntensity = 0.5f;

	#endregion

	#region Methods

	// Resets to initial settings..
	protected override void Reset()
	{
		// Call the base..
		base.Reset();

		// Reset all defaults..
		this.Dead = false;
		this.DeathIntensity = 0.5f;
	}

	// Awake is called when the script instance is being loaded.
	protected override void Awake()
	{
		// Make sure we have a renderer..
		if (this.renderer != null)
		{
			// Initialize the parameters..
			this.shaderDeathIntensity = new Squid.Shader.Parameter<float>(this, "_Death", Squid.Shader.UpdateFrequency.Dynamic, DeathCrossFadeSpeed);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Call the base..
		base.Update();

		// Update again..
		this.UpdateDeathValues();
	}

	// Updates death values..
	private void UpdateDeathValues()
	{
		// While alive the target is zero; when dead it fades toward DeathIntensity at the death
		// fade speed.
		float intensity = this.Dead ? this.DeathIntensity : 0;
		// Without a renderer Awake made no parameter..
		if (this.shaderDeathIntensity != null)
		{
			this.shaderDeathIntensity.Set(intensity);
		}
	}

	#endregion
}
