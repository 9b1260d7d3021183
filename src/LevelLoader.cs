/*
 * Records the scene to load and resets shared state, then opens the loading scene.
 */
using UnityEngine;
using Squid.Loading;

public class LevelLoader : MonoBehaviour
{
    public void Load(LoadScene scene)
	{
		BrinerexHandler.CanShowMessage = false;
        WhichLevelToLoadInfo.scene = scene;
		FunGame.TotalFoodSpawned = 0f;
		Application.LoadLevel("LOADING SCENE");
    }
}
