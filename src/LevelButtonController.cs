/*
 * Keeps a level-select button's icons in step with saved progress for its level.
 * LevelButtonUpdater calls SetLevel with the level number and click sound; until then m_level
 * stays -1 and Update does nothing. Start finds the sibling button and icon objects under the
 * parent by name. Each frame, Update reads MetaGame.LevelData for this level in the current world
 * to show the best time, stars, collectibles and lock, and drops the click sound on locked levels.
 */
using UnityEngine;
using System.Collections.Generic;
using FenvaVel.Unity;

public class LevelButtonController : MonoBehaviour
{
	// Constants
    private enum Icons
    {
        BUBBLE = 0,
        CHEST,
        FISH,
		LOCKED,
        STAR1,
        STAR2,
        STAR3,
        TIME
    }
	
	// Members
	private UIButton m_button;
	private AudioSource m_soundOnClick;
    private readonly Dictionary<Icons, GameObject> m_objects = new Dictionary<Icons, GameObject>();
	
	/// <summary>
	/// Level number within the current world; -1 means not yet assigned.
	/// </summary>
	private int m_level;

	// Functions
	private void Awake()
    {
        m_level = -1;
    }

    private void Start()
    {
		m_button = GameObjUtil.GetComponent<UIButton>(transform.parent.FindChild("Button"));
		
        m_objects.Add(Icons.BUBBLE, transform.parent.FindChild("UI_LevelSelect_bubble").gameObject);
        m_objects.Add(Icons.CHEST, transform.parent.FindChild("UI_LevelSelect_chest").gameObject);
        m_objects.Add(Icons.FISH, transform.parent.FindChild("UI_LevelSelect_fish").gameObject);
        m_objects.Add(Icons.STAR1, transform.parent.FindChild("UI_LevelSelect_star 1").gameObject);
        m_objects.Add(Icons.STAR2, transform.parent.FindChild("UI_LevelSelect_star 2").gameObject);
        m_objects.Add(Icons.STAR3, transform.parent.FindChild("UI_LevelSelect_star 3").gameObject);
        m_objects.Add(Icons.TIME, transform.parent.FindChild("UI_LevelSelect_time").gameObject);
		m_objects.Add(Icons.LOCKED, transform.parent.FindChild("UI_LevelSelect_locked 1").gameObject);
    }

    private void Update()
    {
        if (MetaGame.LevelData != null && m_level >= 0)
        {
            // Now that we got the game info, can update rating.

            int zone = MetaGame.AbsoluteLevel(MetaGame.currentWorld, m_level);

            // Worked example: a stored time of 125 seconds gives min 2, sec 5 and the text "2:05";
            // a time of zero leaves the text empty.
            int lvlDur = MetaGame.LevelData[zone].time;
            int min = lvlDur / 60;
            int sec = lvlDur % 60;
            string minSec = (lvlDur == 0) ? string.Empty : string.Format("{0}:{1:00}", min, sec);

            m_objects[Icons.TIME].GetComponent<SpriteText>().Text = minSec;

            // Stars add up: a rating of 2 turns on STAR1 and STAR2 and leaves STAR3 off.
            SetIconNoColliders(m_objects[Icons.STAR1], MetaGame.LevelData[zone].stars >= 1);
            SetIconNoColliders(m_objects[Icons.STAR2], MetaGame.LevelData[zone].stars >= 2);
            SetIconNoColliders(m_objects[Icons.STAR3], MetaGame.LevelData[zone].stars >= 3);

            SetIconNoColliders(m_objects[Icons.FISH], MetaGame.LevelData[zone].fish);
            SetIconNoColliders(m_objects[Icons.BUBBLE], MetaGame.LevelData[zone].bubble);
            SetIconNoColliders(m_objects[Icons.CHEST], MetaGame.LevelData[zone].treasure);

			m_objects[Icons.LOCKED].SetActive(!MetaGame.IsLevelUnlocked(zone));
			
			if (m_button != null)
				m_button.soundOnClick = MetaGame.IsLevelUnlocked(zone) ? m_soundOnClick : null;
        }
    }
	
	public void SetLevel(int level, AudioSource soundOnClick)
	{
		m_level = level;
		m_soundOnClick = soundOnClick;
	}
	
    /// <summary>
    /// Shows or hides an icon and disables the colliders found under it; this repeats on every
    /// frame that Update runs.
    /// </summary>
    private void SetIconNoColliders(GameObject iconGameObj, bool active)
    {
        iconGameObj.SetActive(active);
        foreach (Collider cl in iconGameObj.GetComponentsInChildren<Collider>())
        {
            cl.enabled = false;
        }
    }
}
