/*
 * Holds the squid's stats for Squid.Creature.IStats: speed set by Level, size from 1 to 3, stars,
 * treasure and detectability. Each frame Update first applies any ForceSize request and stops.
 * Otherwise it awards stars against the world's food fractions and either finishes a running
 * growth or checks whether food has reached the next size. _Grow starts a timed sequence that
 * zooms the camera and sets the NisManager flag; Update undoes both after GROW_TIME.
 */
using UnityEngine;
using System.Linq;
using FenvaVel.Unity;
using static FenvaVel.Unity.Types;
using Debug = FenvaVel.Debug;

public class SquidStats : MonoBehaviour, Squid.Creature.IStats
{
    private enum Mode { None, Grow }
    /// <summary>
    /// Seconds from _Grow until Update ends the sequence and applies the new scale.
    /// </summary>
    private const float GROW_TIME = 2.0f;
    /// <summary>
    /// Ratio between successive size scales; at 1.0 all three entries of m_sizeScales equal the
    /// starting scale.
    /// </summary>
    private const float GROW_COEFF = 1.0f;

    public int Level = 0;
    public int Stars = 0;
    public bool TreasureFound = false;
    public GameObject StatsScreen;
    public bool Unharmed = true;
    public NullableInt ForceSize = new NullableInt();

    /// <summary>
    /// Indexed by Level in Awake, so Level must be 0 to 4.
    /// </summary>
    static readonly float[] SPEEDS = new float[] { 2.0f, 2.1f, 2.25f, 2.0f, 2.0f };

    HealthManager health;
    SquidMove squidMove;
    SquidEat squidEat;
    NisManager nisManager;

    Mode mode = Mode.None;

    float[] m_sizeScales;
    float growthTimer = 0.0f;

    float m_speed;
    float m_size;
    float m_turnSpeed;
    bool m_needsToGrow;
    bool m_growing;
    float m_doneGrowingTime;
    /// <summary>
    /// Camera z before the growth, restored when the sequence ends.
    /// </summary>
    float m_storedPreGrowDist;

    public float Speed { get { return m_speed; } }
    public float TurnSpeed { get { return m_turnSpeed; } }
    public float Size { get { return m_size; } set { m_size = value; } }

    public bool IsAlive { get { return health != null && health.IsAlive; } }
    public bool IsMaximumSize { get { return false; } }

    public bool IsDetectable { get { return IsAlive && !squidMove.IsCamouflaged && !squidMove.IsLevelComplete; } }

    public bool IsDamaged { get { return squidMove.IsDamaged; } }
    public bool IsDamagedBy(GameObject gameObj) { return squidMove.IsDamagedBy(gameObj); }

    public void SquidHarmed() { Unharmed = false; }

    public void FoundTreasure()
    {
        TreasureFound = true;
        gameObject.BroadcastMessage("Event", "Treasure", SendMessageOptions.DontRequireReceiver);
    }

    public bool introPlaying = false;
    /// <summary>
    /// Squids with a NisOwned component do not broadcast the outro.
    /// </summary>
    public void StartOutro() {
        if (GetComponent<NisOwned>() == null)
        {
            TriggerLevelOutroEvent();
        }
    }

    public float CreatureSize { get { return Size; } }

	/// <summary>
	/// Compares the truncated size; _Grow clamps, so a request of 5 becomes size 3.
	/// </summary>
	public void ForceSquidSize(int newSize){
		if(newSize != (int)m_size){
			_Grow(newSize);
		}
	}

	/// <summary>
	/// Steps from size 1 to 2 or from 2 to 3; at size 3 it returns false and nothing changes.
	/// </summary>
	public bool ForceSquidNextSize() {
		if((int)m_size == 1){
			_Grow(2);	
		}else if((int)m_size == 2){
			_Grow(3);	
		}else{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only a squid below size 3 is grown and made invulnerable; otherwise its health is left
	/// alone.
	/// </summary>
	public bool ForceSquidMaxSize() {
		if((int)m_size < 3){
			_Grow(3);
			health.isInvulnerable = true;
			return true;
		}
		return false;
	}

    public void MakeInvulnerable() {
		health.isInvulnerable = true;
		health.ForceFullHP();
	}

    void Reset()
    {
        ForceSize.Reset();
        Level = 0;
        Stars = 0;
        Unharmed = true;
        TreasureFound = false;
    }

    public SquidEat GetSquidEat() {
        return squidEat;
    }

    public SquidMove GetSquidMove() {
        return squidMove;
    }
    // Use this for initialization

    void Awake()
    {
        health = GameObjUtil.GetComponent<HealthManager>(this);
        squidMove = GameObjUtil.GetComponent<SquidMove>(this);
        squidEat = GameObjUtil.GetComponent<SquidEat>(this);
        nisManager = GameObjUtil.GetComponent<NisManager>("Nis Manager");
        Stars = 0;
        Unharmed = true;
        TreasureFound = false;
        // Speed is set only here from Level, so later changes to Level do not alter it.
        m_speed = SPEEDS[Level];
        m_size = 1f;
        m_turnSpeed = 1f;
        m_growing = false;
        m_doneGrowingTime = -1f;
    }

    void Start()
    {
        int s = (int)m_size - 1;

        GameGUI.SetSize(0f);
        GameGUI.SizeUp(m_size);

        Debug.Assert(transform.localScale.x == transform.localScale.y && transform.localScale.x == transform.localScale.z, () => string.Format("Scale not supported ({0}): Scale should be the same in all directions!", transform.localScale));
        Debug.Assert(s == 0, () => "Not supported: Assumes squid starts at size 1!");

        m_sizeScales = new float[3];

        // For example, a localScale.x of 0.5 with GROW_COEFF 1.0 gives scales of 0.5, 0.5 and 0.5.
        m_sizeScales[0] = transform.localScale.x;
        m_sizeScales[1] = m_sizeScales[0] * GROW_COEFF;
        m_sizeScales[2] = m_sizeScales[1] * GROW_COEFF;

        if (GetComponent<NisOwned>() == null) {
            LevelIntroEvent();
        }
    }


    // Update is called once per frame
    void Update()
    {
        // A forced size takes priority and skips the rest of the frame, including the star checks.
        if (ForceSize.HasValue)
        {
            if (ForceSize.Value != (int)m_size)
            {
                _Grow(ForceSize.Value);
            }

            ForceSize.Reset();
            return;
        }

        if (FunGame.worldInfo != null && squidEat != null)
        {
            // Each check reads the Stars value just raised, so one frame can award several: with
            // TotalFood 100, fractions 0.3 and 0.6, and FoodLevel 65, Stars goes from 0 to 1 to 2.
            if (Stars == 0 && squidEat.FoodLevel >= FunGame.worldInfo.FishFractionForStar1 * FunGame.worldInfo.TotalFood)
            {
                _AddStar();
            }

            if (Stars == 1 && squidEat.FoodLevel >= FunGame.worldInfo.FishFractionForStar2 * FunGame.worldInfo.TotalFood)
            {
                _AddStar();
            }

            if (Stars == 2 && squidEat.FoodLevel >= FunGame.worldInfo.FishFractionForStar3 * FunGame.worldInfo.TotalFood)
            {
                _AddStar();
            }
        }

        if (m_growing)
        {
            // After GROW_TIME the flag is dropped, the camera returns to its stored distance and
            // the new size's scale is applied; the scale does not change before then.
            if (Time.time > m_doneGrowingTime)
            {
                m_growing = false;
                nisManager.NisActive = false;

                Camera.main.GetComponent<LookAtTarget>().SetSquidDist(m_storedPreGrowDist);
                Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();

                float scale = m_sizeScales[(int)m_size - 1];
                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        else if(squidEat != null && FunGame.worldInfo != null && MetaGame.EnabledGrowing && Time.timeScale > 0.0f && !FunGame.isWinScreen)
        {
			// Meter fill for size 1 is food over the size-2 threshold; FoodLevel 20 against a
			// threshold of 40 gives 0.5.
			if(m_size == 1.0f){
				float lvl = squidEat.FoodLevel / (FunGame.worldInfo.FishFractionForSize2 * FunGame.worldInfo.TotalFood);
				GameGUI.SetSize(lvl);
			}else if(m_size == 2.0f){
                // For size 2 the meter runs from one past each threshold: with TotalFood 100 and
                // fractions 0.4 and 0.8, lo is 41 and hi is 81, so FoodLevel 61 gives 0.5.
                float lo = FunGame.worldInfo.FishFractionForSize2 * FunGame.worldInfo.TotalFood + 1;
                float hi = FunGame.worldInfo.FishFractionForSize3 * FunGame.worldInfo.TotalFood + 1;
	        	float lvl = (squidEat.FoodLevel - lo) / (hi - lo);
                GameGUI.SetSize (lvl);
			}else{
                // Size 3 runs from one past the size-3 threshold to TotalFood + 1, for example
                // from 81 to 101.
                float lo = FunGame.worldInfo.FishFractionForSize3 * FunGame.worldInfo.TotalFood + 1;
                float hi = FunGame.worldInfo.TotalFood + 1;
				float lvl = (squidEat.FoodLevel - lo) / (hi - lo);
                GameGUI.SetSize (lvl);
			}

			// Growth is checked only when no growth is running, and each trigger raises the size
			// by one step.
			if (m_size == 1.0f && squidEat.FoodLevel >= FunGame.worldInfo.FishFractionForSize2 * FunGame.worldInfo.TotalFood)
			{
				_Grow(2);
			}
			else if (m_size == 2.0f && squidEat.FoodLevel >= FunGame.worldInfo.FishFractionForSize3 * FunGame.worldInfo.TotalFood)
			{
				_Grow(3);
			}
        }
    }

    void _Grow(int newSize)
    {
        m_size = Mathf.Clamp(newSize, 1, 3);
        nisManager.NisActive = true;

        if (squidMove != null) {
            squidMove.PlayGrow ();
        }

        m_doneGrowingTime = Time.time + GROW_TIME;
        m_growing = true;

        m_storedPreGrowDist = Camera.main.transform.position.z;

        // The camera moves 10 units forward but never past z -5: from -30 it goes to -20, and from
        // -12 it goes to -5.
        float dist = Mathf.Min(m_storedPreGrowDist + 10.0f, -5.0f);

        Camera.main.GetComponent<LookAtTarget>().SetSquidDist(dist);
        Camera.main.GetComponent<LookAtTarget>().SetFeatureMode(0.0f, dist, FunGame.player.transform.position);

        GameGUI.SizeUp(m_size);
    }

    void _AddStar()
    {
        // For example, Stars going from 2 to 3 broadcasts "Star" and then "Star3".
        ++Stars;
        gameObject.BroadcastMessage("Event", "Star", SendMessageOptions.DontRequireReceiver);
        gameObject.BroadcastMessage("Event", "Star" + Stars, SendMessageOptions.DontRequireReceiver);
    }

    private void LevelIntroEvent() {
        introPlaying = true;

        var nisList = FindSceneObjectsOfType(typeof(Nis)).Cast<Nis>();

        var nisWithAutoplay = from nis in nisList where nis.AutoPlay == true select nis;
        int waitingForNises = nisWithAutoplay.Count();
        // With no autoplaying Nis, the intro event fires at once.
        if(waitingForNises > 0)
        {
            foreach (Nis nis in nisWithAutoplay)
            {
                nis.OnComplete += delegate(Nis n)
                {
                    // The counter is shared by all the handlers, so only the last one to complete
                    // ends the intro and fires it.
                    if (--waitingForNises <= 0)
                    {
                        introPlaying = false;
                        TriggerLevelIntroEvent();
                    }
                };
            }
        }
        else
        {
            TriggerLevelIntroEvent();
        }
    }

    private void TriggerLevelIntroEvent() {
        // DontRequireReceiver lets the broadcast skip objects without an Event method instead of
        // raising an error.
        BroadcastMessage("Event", "LevelIntro", SendMessageOptions.DontRequireReceiver);
    }

    private void TriggerLevelOutroEvent() {
        BroadcastMessage("Event", "LevelOutro", SendMessageOptions.DontRequireReceiver);
    }
}
