/*
 * Tracks a float hit point total, filters incoming damage through invulnerability and a post-hit
 * recovery window, and runs a staged death sequence. Each frame Update clamps HP and pushes the
 * fill ratio to the GUI, counts down the recovery timer, then advances the death state machine. A
 * killing hit sets the death mode. UpdateDeath then waits for the death animation to start and
 * end, shows a fade prefab for half a second, broadcasts the reset and calls Initialize to restore
 * full HP.
 */
using UnityEngine;
using Squid.Loading;
using FenvaVel.Unity;

public class HealthManager : MonoBehaviour 
{
	/// <summary>
	/// The GUI receives HP divided by this value, so 2 HP shows the bar two-thirds full.
	/// </summary>
	public const int		StartingHP						= 3;
	public const int		MaxDamage						= 10;

    private const float     DEATH_TIME                      = 4.0f;
    private const float     RECOVERY_TIME                   = 3.0f;
	private const float     REACT_MAGNITUDE					= 5.0f;

	/// <summary>
	/// Immutable description of one hit. OverrideImmunity lets it land during the recovery window,
	/// but not through isInvulnerable.
	/// </summary>
	public class DamageInfo {
		public readonly GameObject	Inflictor;
		public readonly float		Damage;
        public readonly bool        OverrideImmunity;

		public DamageInfo( GameObject inflictor, float damage, bool overrideImmunity ) {
			Inflictor	= inflictor;
			this.Damage	= damage;
            this.OverrideImmunity = overrideImmunity;
		}
	}

    public bool isInvulnerable;

    /// <summary>
    /// States in the order UpdateDeath steps through them. None matches no case, so UpdateDeath
    /// does nothing in that mode.
    /// </summary>
    private enum DeathMode {
        None = 0,
        StartSequence = 1,
        WaitingForDeathAnim = 1,
        PlayingDeathAnim,
        FadeToBlack,
    }

    private SquidStats m_squidStats;
    private SquidMove m_squidMove;
    private AnimHelper m_squidAnim;

    private DeathMode m_deathMode;
    private GameObject m_fadeObject;

    public delegate void OnDeathDelegate( HealthManager hm );
    /// <summary>
    /// The empty handlers let both events be raised without a null check.
    /// </summary>
    public event OnDeathDelegate OnDeathStart = ( HealthManager a ) => { };
    public event OnDeathDelegate OnDeathReset = ( HealthManager a ) => { };

    private float m_currentHP;
    private float m_deathTimer, m_recoveryTimer;

    public bool IsAlive         { get { return m_currentHP > 0; } }
    public bool IsFullHP        { get { return m_currentHP >= StartingHP; } }

    public void ForceFullHP() {
        m_currentHP = StartingHP;
    }

    public float CurrentHP {
        get {return m_currentHP;}
        // Clamped to 0..StartingHP, so 5 becomes 3 and -1 becomes 0. The GUI shows the new value
        // on the next UpdateBubbles.
        set {m_currentHP = Mathf.Clamp(value,0,StartingHP);}
    }
    /// <summary>
    /// Null rather than 0 when no timer is running.
    /// </summary>
    public float? RecoveryTimer { get { return m_recoveryTimer > 0 ? m_recoveryTimer : (float?)null; } }
    public float? DeathTimer    { get { return m_deathTimer > 0 ? m_deathTimer : (float?)null; } }

    private float RegenRate = 0.1f;
    public float RegenerationRate  { get { return RegenRate; } set {RegenRate= value;} }

    public static HealthManager instance;
    void Awake(){
        m_squidStats     = GameObjUtil.GetComponent<SquidStats>( this );
        m_squidMove      = GameObjUtil.GetComponent<SquidMove>( this );
        m_squidAnim      = GameObjUtil.GetComponent<AnimHelper>( this );

        // The last HealthManager to wake becomes the static instance.
        instance = this;
    }

	// Use this for initialization
	void Start()
	{
        Initialize();
	}

    // Update is called once per frame
    void Update()
    {
        UpdateBubbles();
        UpdateRecovery();
        UpdateDeath();
    }

    void Initialize()
    {
        m_currentHP = StartingHP;

        GameGUI.SetHealth( m_currentHP / StartingHP );
        
		m_deathTimer    = 0;
        m_recoveryTimer = 0;
    }

    public void ForceUpdateBubbles() {
        GameGUI.SetHealth( m_currentHP / StartingHP );
    }

    void UpdateBubbles()
    {
        // At or below zero, HP is pinned to 0 and the bar is emptied. Above StartingHP it is only
        // clamped, and the bar catches up on the next frame through the last branch.
        if( m_currentHP <= 0 )
        {
            m_currentHP = 0;
            GameGUI.SetHealth(m_currentHP);
        }
        else if( m_currentHP > StartingHP )
        {
            m_currentHP = StartingHP;
            
        } else {
			GameGUI.SetHealth( m_currentHP / StartingHP );
        }
    }

    void UpdateRecovery() {
        // Counts down by frame time and stops at exactly 0, which makes RecoveryTimer null again.
        if( m_recoveryTimer > 0 ) {
            m_recoveryTimer -= Time.deltaTime;
            if( m_recoveryTimer <= 0 ) {
                m_recoveryTimer = 0;
            }
        }
    }

	public void UpdateDeath()
	{
        switch( m_deathMode ) {
            case DeathMode.WaitingForDeathAnim:
                // With no AnimHelper the state advances at once. Otherwise it waits until "death"
                // has actually started, so the next state does not treat an animation that has not
                // begun as already finished.
                if( m_squidAnim == null || m_squidAnim.IsPlaying( "death" ) )
                {
					m_deathMode = DeathMode.PlayingDeathAnim;
				}
				break;
                
			case DeathMode.PlayingDeathAnim:
                if( m_squidAnim == null || !m_squidAnim.IsPlaying( "death" ) ) {
						m_deathMode = DeathMode.FadeToBlack;
						m_deathTimer        = .5f;
					// The fade prefab is placed one unit along world z from the camera.
					m_fadeObject = Instantiate( Resources.Load( "ScreenFX/FadeToBlack" ), Camera.main.transform.position + Vector3.forward, Quaternion.identity ) as GameObject;

                    if( DarkGlowController.instance != null )
                    {
						// The glow's transparency is saved here and put back once the fade ends.
						preDeathGlowTransparency = DarkGlowController.instance.currTransparencyMat;
						DarkGlowController.instance.currTransparencyMat = 0f;
                    }
                }
				break;
			case DeathMode.FadeToBlack:
				// Counts down the 0.5 s fade and resets once the timer drops below 0. Initialize
				// then zeroes the timer, so this case stays idle until the next killing hit sets
				// the mode again.
				if( m_deathTimer > 0 ) {
					m_deathTimer        -= Time.deltaTime;
					if( m_deathTimer < 0 ) {
						BroadcastMessage( "DeathReset", SendMessageOptions.DontRequireReceiver);
						BroadcastMessage( "Event", "DeathReset", SendMessageOptions.DontRequireReceiver);
                        OnDeathReset( this );
						Destroy( m_fadeObject );
						m_fadeObject = null;
						Initialize();
                        if( DarkGlowController.instance != null )
                        {
							DarkGlowController.instance.currTransparencyMat = preDeathGlowTransparency;
                        }
                    }
                }
				break;
				
		}
	}
	
    float preDeathGlowTransparency;

    private void Damage( DamageInfo damageInfo ) {
        // Order matters here. Invulnerability bounces the inflictor even when HP is zero. Dead or
        // disabled ignores the hit. An active recovery window bounces it unless OverrideImmunity
        // is set.
        if( isInvulnerable ) {
            m_squidMove.BounceOffObject( damageInfo.Inflictor );
            return;
        }

		if (m_currentHP <= 0 || !enabled)
		{
			return;
		}
		
		if( m_recoveryTimer > 0 && !damageInfo.OverrideImmunity ) {
            m_squidMove.BounceOffObject( damageInfo.Inflictor );
            return;
        }

        FenvaVel.Debug.Log( Squid.Channel.Squid, "gonna lose " + damageInfo.Damage + " HP, because of " + damageInfo.Inflictor );
		// For example, at 3 HP a hit of 1 leaves 2 and starts a 3 s recovery window, while a hit
		// of 3 leaves 0 and starts the death sequence.
		m_currentHP -= damageInfo.Damage;

		bool killed = m_currentHP <= 0;

        if( m_squidMove != null ) {
            m_squidMove.TakeDamage( damageInfo.Inflictor, killed );
        }

        if (killed)
		{
            UnityEngine.Debug.Log(Bt_Interface.instance.siwangshipin + "------------siwangshipin------------");
			if( m_squidStats != null ) {
                m_squidStats.SquidHarmed();
			}

			// UpdateDeath carries the sequence on from here over the following frames.
			m_deathMode	= DeathMode.WaitingForDeathAnim;
            OnDeathStart( this );
			BroadcastMessage( "Event", "Death" , SendMessageOptions.DontRequireReceiver);
			BroadcastMessage( "Event", "ComboEnd" , SendMessageOptions.DontRequireReceiver );
		}
        else {
            // Start recovery timer.
            m_recoveryTimer = RECOVERY_TIME;

            // Start recovery anim.
            if( m_squidMove != null ) {
                m_squidMove.FlashWarning( m_recoveryTimer );
            }

            // Notify those who care.
            BroadcastMessage( "Event", "Damage", SendMessageOptions.DontRequireReceiver );
        }
    }
    public void fuhuo()
    {
        UnityEngine.Debug.Log("--------------fuhuo-------------");
    }
    public void chonglai()
    {
        // Reloads the current level through the LevelLoader on the object named "Game".
        GameObject.Find("Game").GetComponent<LevelLoader>().Load(new Squid.Loading.LoadScene.CurrentLevel());
    }
    public void HealFromFood( float foodValue ) {
		if (m_currentHP <= 0)
		{
			return;
		}

        // The food value is divided by 2.9, so food worth 1 adds about 0.34 HP. Dead objects gain
        // nothing. The total may pass StartingHP until the next UpdateBubbles clamps it.
        m_currentHP += foodValue / ( StartingHP - 0.1f );

        HeartMeterThrob.instance.Throb();
	}
}
