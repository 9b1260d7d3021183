using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Handles the caustic effect of an object.
/// </summary>
[AddComponentMenu("Art/CausticEffect")]
public class CausticEffect : ShaderInterface
{
	#region Members

	// Values..
	private CausticValues caustics;
	private Squid.Shader.Parameter<Vector4> shaderCausticVec1;
	private Squid.Shader.Parameter<Vector4> shaderCausticVec2;

	public Squid.Shader.IParameterDisplay ShaderCausticVec1 { get { return this.shaderCausticVec1; } }
	public Squid.Shader.IParameterDisplay ShaderCausticVec2 { get { return this.shaderCausticVec2; } }

	#endregion

	#region Methods

	// Awake is called when the script instance is being loaded.
	protected override void Awake()
	{
		// Call the base..
		base.Awake();

		// Get the caustics..
		this.caustics = FenvaVel.Unity.GameObjUtil.GetComponent<CausticValues>(".Guts");

		// Make sure we have a renderer..
		if (this.renderer != null && this.caustics != null)
		{
			// Initialize the material parameters..
			Squid.Shader.UpdateFrequency frequency = Squid.Shader.UpdateFrequency.Static;
			this.shaderCausticVec1 = new Squid.Shader.Parameter<Vector4>(this, "_CausticVec", frequency);
			this.shaderCausticVec2 = new Squid.Shader.Parameter<Vector4>(this, "_CausticVec2", frequency);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Call the base..
		base.Update();

		// Update caustics..
		this.UpdateCausticValues();
	}

	// Handles caustic shader..
	void UpdateCausticValues()
	{
		if (this.caustics != null && this.shaderCausticVec1 != null && this.shaderCausticVec2 != null)
		{
			// An intensity of zero or less sends zero vectors, which turns the effect off while
			// keeping it under control.
			if (this.caustics.Intensity > 0.0f)
			{
				this.shaderCausticVec1.Set(new Vector4(this.caustics.LgtDir.x, this.caustics.LgtDir.y, this.caustics.LgtDir.z, this.caustics.Intensity));
				this.shaderCausticVec2.Set(new Vector4(this.caustics.Speed, this.caustics.Amplitude, this.caustics.Scale, this.caustics.Wrap));
			}
			else
			{
				this.shaderCausticVec1.Set(Vector4.zero);
				this.shaderCausticVec2.Set(Vector4.zero);
			}
		}
		else if (this.shaderCausticVec1 != null && this.shaderCausticVec2 != null)
		{
			// No caustic..
			this.shaderCausticVec1.Set(null);
			this.shaderCausticVec2.Set(null);
		}
	}

	#endregion
}
