/*
 * On start, sets the renderer's shared material glow intensity to zero and its color to
 * resetColor; because the material is shared, every object using it changes.
 */
using UnityEngine;

public class ResetGlow : MonoBehaviour {
	public Color resetColor;
	
	// Use this for initialization
	void Start () {
		if(renderer)
		{
			renderer.sharedMaterial.SetFloat("_BioIntensity",0f);
			renderer.sharedMaterial.SetColor("_Color",resetColor);
		}
		
	}
}
