using UnityEngine;

/// <summary>
/// A hook on a Spawner, called with each object it spawns (already parented to the spawner).
/// </summary>
public abstract class PostSpawn : MonoBehaviour
{
	public abstract void Call(GameObject spawn);
}
