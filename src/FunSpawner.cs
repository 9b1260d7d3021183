/*
 * Spawns Count copies of SpawnedObject on Start, each at a random angle in the XY plane and a
 * random distance up to Radius from the spawner.
 */
using System;
using UnityEngine;

public class FunSpawner : MonoBehaviour
{
	public GameObject SpawnedObject;
	public int Count;
	public float Radius;

	/// <summary>
	/// Shared by all spawners and created by the first one to start.
	/// </summary>
	private static System.Random rnd;

	// Use this for initialization
	void Start()
	{
		if (rnd == null) {
			rnd = new System.Random ();
		}
			
		for (int i = 0; i < Count; i++) 
		{	
			// The distance is uniform in radius rather than in area, so spawns gather toward the
			// centre.
			float r = (float)rnd.NextDouble() * Radius;
			float ang = (float)rnd.NextDouble() * 360.0f;

			Vector3 offset = Vector3.right;
					offset = Quaternion.Euler (0.0f, 0.0f, ang) * offset;
					offset *= r;

			Instantiate (
				SpawnedObject, 
				transform.position + offset,
				Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
