/*
 * Holds X and Y bounds as public fields; Start and Update are empty.
 */
using UnityEngine;
using HashTable = System.Collections.Hashtable;

using Gameplay;

public class CameraLimit : MonoBehaviour {
  public float minX;
  public float maxX;
  public float minY;
  public float maxY;
    
  void Start() {
  }
    
  void Update() {
  }
}
