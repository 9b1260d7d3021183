using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level map: remembers where the squid has spawned.
/// </summary>
public class Map : MonoBehaviour
{
	private readonly List<Vector3> spawnLocations = new List<Vector3>();

	public void RegisterSpawnLocation(Vector3 location)
	{
		spawnLocations.Add(location);
	}
}
