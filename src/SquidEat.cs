/*
 * Lets the squid eat nearby edibles, track combo streaks, play pitched eating sounds and hand each
 * eaten item to a tentacle. An edible is passed to TryToEatMe, and if WillEat allows it and the
 * item is close enough and smaller, the combo count is updated, audio plays and a left or right
 * tentacle grabs it. FinishEatingMe turns food value into healing, or into FoodLevel once health
 * is full. Update counts the combo timer down and, when it expires, awards points if the streak
 * reached ComboMin. WillEat is computed once per frame and cleared in LateUpdate.
 */
using UnityEngine;
using FenvaVel.Unity;

using FenvaVel.Game;

using Squid.Nis;

public class SquidEat : MonoBehaviour, INeedsImmobilization {
  
	public Transform killerTentacleL;
	public Transform killerTentacleR;
	public float EatDistance = 2f;
	
	public float FoodLevel;
	
	public int ComboMin = 5;
	public float ComboLength = 1f;
	public int ComboPoints;
	public float PreComboPitchIncrease = .05f;
	public float PostComboPitchIncrease;
	public int PostComboPitchNotchMax = 10;
	
	public AudioClip FoodCombo;
	public AudioClip FoodNonCombo;
	public int BestCombo;
	public int ComboBonusThreshold = 25;
	
	SquidStats stats;
	SquidMove move;
	Reach reach;
	
	AudioSource audioSource;
	AudioSettings audioSettings;
	
	bool? willEat;
	int comboCount;
	
	float? comboTimer;
	
	HealthManager healthManager;
	
	public Transform myTransform;
	
	public int GetCurrentCombo()
	{
		return comboCount;
	}



	
	/// <summary>
	/// Returns the squared distance to the grasp node, or 0 when the edible is already eaten or
	/// WillEat is false. Eating needs that distance below EatDistance squared (2 gives 4), and
	/// either no Size or a squid Size strictly larger.
	/// </summary>
	public float TryToEatMe( FunEdible edible )
    {
		float distSqr = 0;

        if( edible.IsEaten == false && WillEat ) {
			distSqr = ( myTransform.position - edible.EdibleGraspNode.position ).sqrMagnitude;
			if ( distSqr < ( EatDistance * EatDistance ) && ( edible.Size == null || stats.Size > edible.Size.Value ) ) {
				UpdateEating( edible );
				PlayAudio( edible );
                
				GrabWithTentacles( edible );
			}
		}
			
		return distSqr;
	}



	
	public void EatToNextLevel()
    {
	}



	
	/// <summary>
	/// Food heals while HP is below full; it adds to FoodLevel only at full HP.
	/// </summary>
	public void FinishEatingMe( FunEdible edible )
    {
		if ( this.healthManager.IsFullHP ) {
			FoodLevel += edible.FoodValue;
		} else {
			this.healthManager.HealFromFood( edible.FoodValue );
		}
	}



	void Reset()
	{
		killerTentacleL     = null;
		killerTentacleR     = null;
		EatDistance         = 2f;
		FoodLevel           = 0f;
		ComboMin            = 5;
		ComboLength         = 1f;
		ComboPoints         = 0;
		PreComboPitchIncrease     = .05f;
		PostComboPitchIncrease   = 0f;
		PostComboPitchNotchMax   = 10;
		BestCombo           = 0;
	}
	
	
	void Awake()
	{
		myTransform = transform;
		stats = GameObjUtil.GetComponent<SquidStats>(this);
		move = GameObjUtil.GetComponent<SquidMove>(this);
		reach = GameObjUtil.GetComponent<Reach>(this);
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSettings = GameObjUtil.GetComponent<AudioSettings>( "AudioSettings" );
	}



	void Start()
	{
		FoodLevel = 0f;
		BestCombo = 0;

		healthManager = HealthManager.instance;
	}



	void Update()
	{
        // A null comboTimer means no streak is running; each combo edible resets it to
        // ComboLength.
        if (comboTimer != null) {
			comboTimer -= Time.deltaTime;
			if (comboTimer != null && comboTimer <= 0)
            {
                // Example: ComboMin 5 and comboCount 7 add ComboValue 3 to ComboPoints, and the
                // popup shows 49 * BASE_FOOD_SCORE / 10.
                if (comboCount >= ComboMin) {
					ComboPoints += ComboValue;
					gameObject.BroadcastMessage( "Event", "ComboEnd", SendMessageOptions.DontRequireReceiver);
					ScorePopupManager.instance.ShowPopup( ScorePopupManager.instance.comboPopup, comboCount *comboCount *  WorldInfo.BASE_FOOD_SCORE/10);
                }
                comboCount = 0;
                comboTimer = null;
            }
            
		}

	}
	
	void LateUpdate() {
		// Clearing the cache makes WillEat re-evaluate its conditions on its first use in the next
		// frame.
		willEat = null;
	}
	
	bool WillEat {
		get {
			if ( willEat == null ) {
				willEat = MetaGame.EnabledEating
					&& enabled
					&& stats != null
					&& stats.IsAlive
					&& !stats.IsDamaged
					&& move != null
                    && !move.IsCamouflaged
					;
			}
			
			return willEat.Value;
		}
	}
	
	int ComboValue {
		get {
			// With ComboMin 5, the 5th edible gives 1 and the 7th gives 3; counts below the
			// minimum give 0.
			return Mathf.Max( 0, comboCount - ComboMin + 1 );
		}
	}
	
	void UpdateEating( FunEdible edible )
	{
        if (edible.AllowCombo)
        {
            // These events use exact equality, so each fires once per streak as the count passes
            // that value.
            if( ++comboCount == ComboMin ) {
				gameObject.BroadcastMessage( "Event", "Combo", SendMessageOptions.DontRequireReceiver);
			}
			
			if ( comboCount == ComboBonusThreshold ) {
				gameObject.BroadcastMessage( "Event", "ComboBonus", SendMessageOptions.DontRequireReceiver);
			}
			
            if( comboCount > BestCombo ) {
				BestCombo = comboCount;
			}
			
            comboTimer = ComboLength;
		}
	}

	void PlayAudio( FunEdible edible )
	{
		float baseVolume = (audioSettings != null ) ? audioSettings.SfxVolume : 1f;
		
		float pitch = 1f;
		
		AudioClip toPlay = null;
		
		if( edible.AllowCombo ) {
			toPlay = FoodCombo;
			// Example with defaults: count 3 gives pre notch 2 and pitch 1.1; count 8 gives pre
			// notch 4 and post notch 3 (ComboValue 4 minus 1), capped at PostComboPitchNotchMax.
			int preComboPitchNotch  = Mathf.Clamp( comboCount -1, 0, ComboMin - 1 );
			int postComboPitchNotch = Mathf.Clamp( ComboValue-1, 0, PostComboPitchNotchMax);

			pitch  += preComboPitchNotch*PreComboPitchIncrease + postComboPitchNotch*PostComboPitchIncrease;
			FenvaVel.Debug.Log( Squid.Channel.Eating, ()=>{
				return string.Format( "Eating combo food: pre-combo notch {0} post-combo notch {1} -> Pitch {2}", preComboPitchNotch, postComboPitchNotch, pitch);
			});
		} else if( audioSource.clip != FoodNonCombo || audioSource.isPlaying == false ) {
			toPlay = FoodNonCombo;
		}
		
		if ( audioSource != null && toPlay != null ) {
			audioSource.clip = toPlay;
			audioSource.volume = baseVolume;
			audioSource.pitch  = pitch;
			audioSource.Play();
		}
	}

	void GrabWithTentacles(FunEdible edible)
    {
		Vector3 edibleDir = edible.transform.position - myTransform.position;
		// Atan2(x, y) measures the angle from the +y axis in the x-y plane.
		float edibleAngle = Mathf.Atan2(edibleDir.x, edibleDir.y);
		
		Vector3 velocity = rigidbody.velocity;
		float velocityAngle = Mathf.Atan2( velocity.x, velocity.y );
		
		// DeltaAngle gives the signed difference in degrees within -180 to 180; negative picks the
		// left tentacle and animation, zero or positive the right.
		float diff = Mathf.DeltaAngle( edibleAngle * Mathf.Rad2Deg, velocityAngle * Mathf.Rad2Deg );
		
		if(diff < 0)
        {
			reach.PlayEatLAnim = true;
			
			edible.GrabbedByTentacle( killerTentacleL );
		}
        else
        {
			reach.PlayEatRAnim = true;
			
			edible.GrabbedByTentacle( killerTentacleR );
		}

	}
}
