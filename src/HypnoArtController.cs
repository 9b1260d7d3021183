using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Handles the controlling of hypno art.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class HypnoArtController : ShaderInterface
{
	#region Members

	// True to show in the editor..
	public bool ShowInEditor = false;

	// Art..
	private MeshRenderer hypnoArt;
	private Squid.Shader.Parameter<float, Color> shaderRingAlpha;

	public Squid.Shader.IParameterDisplay ShaderRingAlpha { get { return this.shaderRingAlpha; } }

	#endregion

	#region Methods

	// Resets to initial settings..
	protected override void Reset()
	{
		// Call the base..
		base.Reset();

		// Reset all defaults..
		this.ShowInEditor = false;
	}

	// Awake is called when the script instance is being loaded.
	protected override void Awake()
	{
		// Processing..
		if (Application.isPlaying)
		{
			// Call the base..
			base.Awake();

			// Get member..
			this.hypnoArt = FenvaVel.Unity.GameObjUtil.GetComponent<MeshRenderer>(this);

			// Found valid art..
			if (this.hypnoArt != null)
			{
				// Disable..
				this.hypnoArt.enabled = false;

				// Initialize the parameters..
				this.shaderRingAlpha = new Squid.Shader.Parameter<float, Color>(this, "_Color", Squid.Shader.UpdateFrequency.Dynamic,
					(value, initial) => new Color(initial.r, initial.g, initial.b, value));
			}
		}
		else
		{
			// Editing, for a different reason..
			this.hypnoArt = FenvaVel.Unity.GameObjUtil.GetComponent<MeshRenderer>(this);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Call the base..
		base.Update();

		// Processing..
		if (!Application.isPlaying)
		{
			// Found valid art..
			if (this.hypnoArt != null)
			{
				// Only edit mode drives visibility from ShowInEditor; in play mode it is driven by
				// events.
				this.hypnoArt.enabled = this.ShowInEditor;
			}
		}
	}

	// Handles event..
	private void Event(string eventName)
	{
		// Parse..
		switch (eventName)
		{
			case "StartHypno":
				{
					// Found valid art..
					if (this.hypnoArt != null)
					{
						// Enable..
						this.hypnoArt.enabled = true;

						// Restore the initial alpha..
						if (this.shaderRingAlpha != null)
						{
							if (this.shaderRingAlpha.Initial != null)
							{
								// Setting the initial alpha restores the ring's authored opacity.
								this.shaderRingAlpha.Set(this.shaderRingAlpha.Initial.Value.a);
							}
						}

						// Dirty the inspector..
						Inspector.SetDirty(this);
					}
				}
				break;

			case "StopHypno":
				{
					// Found valid art..
					if (this.hypnoArt != null)
					{
						// Disable..
						this.hypnoArt.enabled = false;

						// Clear the alpha..
						if (this.shaderRingAlpha != null)
						{
							if (this.shaderRingAlpha.Initial != null)
							{
								this.shaderRingAlpha.Set(null);
							}
						}

						// Dirty the inspector..
						Inspector.SetDirty(this);
					}
				}
				break;

			default:
				// Fading..
				if (eventName.StartsWith("FadeHypno"))
				{
					float time;
					// The fade time follows the prefix directly, so "FadeHypno2.5" fades the alpha
					// to zero over 2.5.
					string timeString = eventName.Substring("FadeHypno".Length);
					
					// Read time..
					if (float.TryParse(timeString, out time))
					{
						// This assumes the parameter was created, which only happens in play mode
						// when a renderer was found.
						this.shaderRingAlpha.Set(0, time);
					}
					else FenvaVel.Debug.Error("Failed to parse fade time from event '" + eventName + "'!");
				}
				break;
		}
	}
	
	#endregion
}
