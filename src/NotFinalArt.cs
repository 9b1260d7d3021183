using UnityEngine;
using System.Collections.Generic;

using Squid;
using FenvaVel.Unity.Editor;
using FenvaVel;
using Gizmos = UnityEngine.Gizmos;

/// <summary>
/// Displays game objects when not in the game. Destorys game objects in built game.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Art/NotFinalArt")]
public class NotFinalArt : MonoBehaviour
{
	#region Methods

	// Gizmo offset..
	private Vector3 gizmoOffset;

	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		// Running game?
		if (Application.isPlaying && !Application.isEditor)
		{
			// Destory game object..
			FenvaVel.Debug.Log(Channel.Creatures, "GameObject '" + this.name + "' is destroying itself -> Not Final Art.");
			Destroy(this.gameObject);
		}
	}

	// This function is called when the object becomes enabled and active..
	void OnEnable()
	{
		// Collect and iterate..
		List<Renderer> renderers = new List<Renderer>(this.GetComponents<Renderer>());
		// GetComponentsInChildren also returns the object's own renderers, so these can be counted
		// twice, which is harmless for a maximum.
		renderers.AddRange(this.GetComponentsInChildren<Renderer>());
		foreach (Renderer r in renderers)
		{
			// Gizmo offset..
			this.gizmoOffset.y = Mathf.Max(r.bounds.max.y - this.transform.position.y, this.gizmoOffset.y);
		}
	}

	// OnDrawGizmos is also called when the scene is saved.
	void OnDrawGizmos()
	{
		// Draw..
		Gizmos.DrawIcon(this.transform.position + this.gizmoOffset, "NotFinalArt.png");
	}

	#endregion
}
