/*
 * Holds caustic settings that CausticEffect packs into two shader vectors; an Intensity at or
 * below zero zeroes both vectors.
 */
using UnityEngine;

using FenvaVel.Unity.Editor;

/// <summary>
/// Contains caustic effect values..
/// </summary>
public class CausticValues : MonoBehaviour
{
	// Values..
	public float Wrap = 0.0f;
	public float Intensity = 1.0f;
	public float Speed = 2.0f;
	public float Amplitude = 0.02f;
	public float Scale = 0.16f;
	public Vector3 LgtDir = Vector3.up;

	public bool EditInEditor = true;
}
