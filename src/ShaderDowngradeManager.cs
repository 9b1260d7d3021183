/*
 * When UtilScript's device check is true in Awake, gives each listed material the downgrade shader
 * and sets _Bightnes to 1, or 2 for w1_atlas.
 */
using UnityEngine;

public class ShaderDowngradeManager : MonoBehaviour {
	
	public Shader downgradeShader;
	public Material[] matsToDowngrade;
	
	// Use this for initialization
	void Awake () {
		if(UtilScript.isShittyDevice()) {
			foreach(Material mat in matsToDowngrade) {
				mat.shader = downgradeShader;
				mat.SetFloat("_Bightnes", 1f);
				if(mat.name == "w1_atlas"){
					mat.SetFloat("_Bightnes", 2f);	
				}
			}
		}
	}
}
