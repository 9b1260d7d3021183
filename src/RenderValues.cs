/*
 * Holds fog and ambient light settings in the inspector and copies them into RenderSettings when a
 * level loads or when Apply is called.
 */
using UnityEngine;

public class RenderValues : MonoBehaviour {
	public bool fogEnabled = true;
	public FogMode fogMode = FogMode.Linear;
	public float fogDensity = 0.8f;
	public float fogStart = 22f;
	public float fogEnd = 159f;

	public Color fogColor = new Color(0.3f,0.8f,1f);
	public Color ambientColor = new Color(0.2f,0.2f,0.2f);
	
	public void Apply() {
		// Apply reuses the level-load handler, where the 0 only shows up in the log.
		OnLevelWasLoaded(0);
	}
	
	public void OnLevelWasLoaded(int lvl){
		
		Debug.Log(lvl + "-----------------level-------------");
		Debug.Log("Apply fog");
		RenderSettings.fog = fogEnabled;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		// Density affects only the exponential fog modes; linear fog uses the start and end
		// distances.
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogColor = fogColor;
		RenderSettings.ambientLight = ambientColor;
		
	}
}
