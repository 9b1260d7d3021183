using UnityEngine;

public class GalleryAtlasLoader : MonoBehaviour

{
	public Material[] atlasMats;

	private void OnEnable()

	{
		// Assume this is the first time loading (don't fucking load it twice)
		if(Time.timeSinceLevelLoad == 0.0f)
			return;
					
		// Low-end devices load the texture named after the material plus the "_SD" suffix.
		if(UtilScript.isShittyDevice())
		{
			for(int i=0; i < atlasMats.Length; i++)
			{
				atlasMats[i].mainTexture = Resources.Load("Textures/SpriteAtlases/"+atlasMats[i].name+"_SD", typeof(Texture)) as Texture;
			}
		}
		else
		{
			for(int i=0; i < atlasMats.Length; i++)
			{
				atlasMats[i].mainTexture = Resources.Load("Textures/SpriteAtlases/"+atlasMats[i].name, typeof(Texture)) as Texture;
			}
		}
	}
	
	private void OnDisable()
	{
		// Assume this is the first time loading (don't fucking load it twice)
		if(Time.timeSinceLevelLoad == 0.0f)
			return;
			
		// Clearing mainTexture drops each reference, so UnloadUnusedAssets below can free the
		// atlas textures.
		for(int i=0; i < atlasMats.Length; i++)
		{
			atlasMats[i].mainTexture = null;
		}
		
		Resources.UnloadUnusedAssets();
	}
}
