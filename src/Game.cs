/*
 * Sets up the menu scene in Awake. It makes sure the gallery tracker and progress storage exist,
 * initializes MetaGame and applies the inspector level overrides. It also fills the world list
 * when one is present and opens the credits or level-select panel when the matching flag is set.
 * The other methods handle social sharing, opening an external page and erasing progress, plus a
 * helper that requests the expansion file when it is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
    public GameObject AndroidImplement;
    public GenericDialog mainMenuDialog;

    /// <summary>
    /// A world and level pair editable in the inspector; AbsoluteLevel converts it through
    /// MetaGame.AbsoluteLevel.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public int World = 1;
        public int Level = 1;

        public int AbsoluteLevel
        {
            get
            {
                return MetaGame.AbsoluteLevel(World, Level);
            }
        }
    }
    public List<LevelData> LevelsActive = new List<LevelData>();

    // Use this for initialization
    void Awake()
    {
        if (FunGame.gallery == null)
        {
            FunGame.gallery = new GalleryTracker();
        }

		if(MetaGame.InCreditsBecauseGameIsOver)
		{
			GameObject.Find("ScreenMan").GetComponent<UIPanelManager>().BringInImmediate("Panel Credits");
		}

        MetaGame.Init();
        // No overrides are set when the list is empty; otherwise each entry is converted to its
        // absolute level.
        if (LevelsActive.Count > 0)
        {
            MetaGame.SetLevelOverrides(LevelsActive.ConvertAll<int>(delegate(LevelData ld) {return ld.AbsoluteLevel; }));
        }

        if(GameObject.Find("World List") != null)
        {
            GameObject.Find("World List").GetComponent<PopulateWorldList>().Init();
        }

        if (FunGame.progressStorage == null)
        {
            FunGame.progressStorage = new ProgressStorage();
            FunGame.progressStorage.InitFromStorage();
        }

        if (FunGame.gallery == null)
        {
            FunGame.gallery = new GalleryTracker();
        }

        if (FunGame.SkipToLevelSelect)
        {
            // The flag is cleared before the panel is shown, so only one Awake jumps straight to
            // level select.
            FunGame.SkipToLevelSelect = false;
            string levelSelectPanelName = "Panel LevelSelectNew";
            GameObject.Find("ScreenMan").GetComponent<UIPanelManager>().BringInImmediate(levelSelectPanelName);
        }
    }

    void ResetProgress()
    {
        if (FunGame.progressStorage != null)
        {
            // Storage is erased and then reloaded, so the in-memory progress comes from the
            // emptied store.
            FunGame.progressStorage.EraseStorage();
            FunGame.progressStorage.InitFromStorage();
        }
    }

    public void ShareFBClicked()
    {
        Debug.Log("Share Facebook clicked");

        // SocialManager is handed this Game before each share starts.
        SocialManager.instance.game = this;
        SocialManager.instance.DoFacebookLoginAndPost(true);
    }

    public void ShareTwitterClicked()
    {
        Debug.Log("Share Twitter clicked");

        SocialManager.instance.game = this;
        SocialManager.instance.TweetShare(null);
    }

    public void Monterey()
    {
        Application.OpenURL("http://www.montereybayaquarium.org/animals-and-experiences/exhibits/tentacles");
    }

    private void DownloadOBBs()
    {
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (mainPath == null)
        {
            GooglePlayDownloader.FetchOBB();
        }
    }
}
