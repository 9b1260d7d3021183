using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenvaVel;
using P31RestKit;
using FenvaVel.Storage;
using FenvaVel.Unity;
using Squid;
using Squid.Loading;
using Channel = Squid.Channel;

public class LoadNewScene : MonoBehaviour
{
	public int word = 1;
    public GameObject[] toDestroy;
    private float m_startTime;

    void Start()
    {
        m_startTime = Time.time;
    }


	void Update () {
		// Starts the load once, 0.5 s of game time after Start. Setting m_startTime to -1 blocks
		// any further start.
		if (m_startTime > 0 && Time.time > m_startTime + 0.5f)
		{
			StartCoroutine("LoadLevel", WhichLevelToLoadInfo.scene);
			m_startTime = -1;
		}
	}

	
	/// <summary>
	/// The scene is loaded additively, so the loading screen stays up until the objects in
	/// toDestroy are destroyed after the new scene is running.
	/// </summary>
	IEnumerator LoadLevel(LoadScene loadScene)
	{
		// Reset static variables
        FunGame.TotalFoodSpawned = 0;
        // Static references from the previous scene are cleared first; otherwise they would keep
        // old objects alive through the unload and collection below.
        FunGame.worldInfo = null;
        FunGame.player = null;
        FunGame.mouth = null;
        FunGame.chase = null;
        FunGame.encounterManager = null;
        FunGame.worldInfo = null;
        FunGame.map = null;
		
		// Unload unused assets and run the garbage collector
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// Start asynchronous loading of level
		AsyncOperation async = Application.LoadLevelAdditiveAsync(loadScene.Name);
		
		// Wait for level to load
		while(!async.isDone)
			yield return async.progress;
		
		// Unload unused assets and run the garbage collector
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

        FenvaVel.Debug.Log(Channel.FrontEnd, "Loading complete");
		
		yield return null;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();   // Use this to make sure all Awakes and Starts are run for the adding scene.

        
        // Destroy loading screen objects...
        for (int i = 0; i < toDestroy.Length; i++)
            Destroy(toDestroy[i]);

        
        // Now that the loading screen should be gone, apply render mode and anti-aliasing
        GameObject renderValues = GameObject.Find("RenderValues");

        // If found, apply render values
        if(renderValues != null)
        {
            // Get values comp
            RenderValues rv = renderValues.GetComponent<RenderValues>();

            // If valid
            if(rv != null)
            {
                // Apply settings
                rv.Apply();
            }
        }

        // Unload unused assets and run the garbage collector
        Resources.UnloadUnusedAssets();

		// Destroy is deferred and no yield follows, so the code below still runs before the object
		// goes.
		Destroy(gameObject);
		
        UnityEngine.Debug.Log("---------------------loadScene.Name:" + loadScene.Name);
        LoadScreen.LoadScreenCount = 0; 
        LoadScreen.LoadScreenCount = 0; 
        // "GUI" is FeSceneName, the front end; any other name is a level and gets the in-game web
        // button instead.
        if(loadScene.Name!="GUI")
        {
            // The web button is hidden when wangzhan is "0" or there is no network.
            if (Bt_Interface.wangzhan == "0" || Application.internetReachability == NetworkReachability.NotReachable)
            {
                Bt_ingameInterface.instance.hideHudBtWeb();
            }
            else {
                Bt_ingameInterface.instance.showHudBtWeb();
            }
           
        }
        else
        {
            // threebuy reads 0 when unset; only 1 hides the title purchase button.
            if (PlayerPrefs.GetInt("threebuy", 0) == 1)
            {
                Bt_Interface.instance.hideTitlebuy();
            }
            if (Bt_Interface.Moregames == 0 || Application.internetReachability == NetworkReachability.NotReachable)
            {
                PanelEves.instance.hideMoreGame();
            }
            else if (Bt_Interface.Moregames == 1)
            {
                PanelEves.instance.showMoreGame();
            }
            
            if (Bt_Interface.wangzhan == "0" || Application.internetReachability == NetworkReachability.NotReachable)
            {
                PanelEves.instance.hideGoweb();
            }
            else {
                PanelEves.instance.showGoweb();
            }
           
            // The purchase and unlock dialogs always start hidden on the front end.
            BuyDialogControl.instance.hideBuy();
            Unlock_buyDialog.instance.hideUnlockbuyDialog();
        }
	}
}
