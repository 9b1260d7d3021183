using UnityEngine;

using static Squid.Shader;
using FenvaVel;
using FenvaVel.Unity.Editor;

/// <summary>
/// Interface to artists to move easily across various platforms.
/// </summary>
[RequireComponent(typeof(Renderer))]
public abstract class ShaderInterface : MonoBehaviour, IParameterHandler
{
	#region Methods

	// Gets the materials..
	public Material[] Materials
	{
		get
		{
			// Only in the Creatures world are per-instance material copies used; elsewhere the
			// shared materials are edited, and those changes affect every user of the material.
			if (MetaGame.currentWorld == Worlds.Creatures)
			{
				// A missing renderer gives an empty array, never null.
				return this.renderer != null ? this.renderer.materials : new Material[0];
			}
			else
			{
				return this.renderer != null ? this.renderer.sharedMaterials : new Material[0];
			}
		}
	}

	// Resets to initial settings..
	protected virtual void Reset()
	{
	}

	// Awake is called when the script instance is being loaded.
	protected virtual void Awake()
	{
		// Assert that we have a renderer with materials..
		FenvaVel.Debug.Assert(this.renderer != null, delegate() { return "Appearance '" + this.name + "' does not contain a Renderer!"; });
		if (this.renderer != null)
		{
			FenvaVel.Debug.Assert(this.renderer.sharedMaterials.Length > 0, delegate() { return "Renderer does not contain any materials!"; });
		}
	}

	// Start is called just before the first frame update
	protected virtual void Start()
	{
		// Invoke..
		this.OnStart();
	}

	// Update is called once per frame
	protected virtual void Update()
	{
	}

	// LateUpdate is called for final processing..
	protected virtual void LateUpdate()
	{
		// Invoke Update..
		this.OnUpdate();

		// Re-paint if need be..
		FenvaVel.Unity.Editor.Inspector.SetDirty(this);
	}

	// OnWillRenderObject is called just before the object is rendered..
	protected virtual void OnWillRenderObject()
	{
		// Invoke..
		this.OnWillRender();
	}

	#region IParameterHandler implementation

	// Handles event subscription from material controllers..
	public event UpdateDelegate OnStart = () => { };
	public event UpdateDelegate OnUpdate = () => { };
	public event UpdateDelegate OnWillRender = () => { };

	#endregion

	#endregion
}
