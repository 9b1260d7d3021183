/*
 * Makes a game object food for the player squid. A self-rescheduling CheckDistance loop, begun by
 * Start, calls the squid's TryToEatMe while no timer is running. GrabbedByTentacle then starts
 * three nullable countdowns that the same loop advances. The grasp node is drawn to the tentacle.
 * The pop raises the Eaten event and gallery discovery. The kill awards score and either destroys
 * the object or hides it and regenerates it at its spawn point. Setting isRegenerating halts the
 * loop, and Start (re-run after regeneration and by MakeEdible) clears every timer and schedules a
 * fresh check.
 */
using FenvaVel.Unity;
using Squid;
using System;
using System.Collections;
using UnityEngine;
using Debug = FenvaVel.Debug;

public class FunEdible : MonoBehaviour
{
	/// <summary>
	/// Added to FunGame.TotalFoodSpawned in Awake, registered with a frenzy tracker when one is
	/// set, and reported to it as eaten on grab.
	/// </summary>
	public float FoodValue = 1;
	/// <summary>
	/// True destroys the edible when the kill timer ends. False hides it and regenerates it, and
	/// score is then awarded only before the first regeneration.
	/// </summary>
	public bool AllowCombo = true;

	/// <summary>
	/// Starts with an empty handler, so raising it with no subscribers never hits a null delegate.
	/// </summary>
	public event Action<FunEdible> OnEaten = (a) => { };

	/// <summary>
	/// Seconds after a grab. The pop (0.7) ends before the kill (0.8), and the suck to the tentacle
	/// (0.4) ends first.
	/// </summary>
	private const float KILL_TIME = 0.8f;
	private const float SUCK_TIME = 0.4f;
	private const float POP_TIME = 0.7f;
	public string GalleryItem;
	public Creature.EatingType Eating;
	[HideInInspector][SerializeField]
	private Transform edibleGraspTransform;
	[HideInInspector][SerializeField]
	private Transform edibleRootTransform;
	private SquidEat squid;
	private FishStats fishStats;
	private Fish fish;
	private FrenzyTracker m_frenzyTracker;

	/// <summary>
	/// Null means that stage is not running. IsEaten is true exactly while the kill timer is set.
	/// </summary>
	private float? m_popTimer;
	private float? m_killTimer;
	private float? m_suckToTentacleTimer;
	private Transform m_killerTentacle;
	private Vector3 m_catchPosition;
	private Vector3 origPosition;
	private Renderer myRenderer;
	private bool isRegenerating;
	private bool hasRegenerated;

	public Transform EdibleRootTransform
	{
		get { return edibleRootTransform; }
		set
		{
			if(value != edibleRootTransform)
			{
				// Accepts null or a transform under this object; anything else is rejected with a
				// warning and the old value kept.
				if(value == null || value.IsDescendentOf(transform))
				{
					edibleRootTransform = value;
				}
				else
				{
					Debug.Warning("Edible Root Transform must be descended from Game Object '"+name+"'!");
				}
			}
		}
	}

	public Transform EdibleGraspTransform
	{
		get { return edibleGraspTransform; }
		set
		{
			if(value != edibleGraspTransform)
			{
				// The grasp must sit under the root, so a root has to be assigned first.
				if(value == null || (edibleRootTransform != null && value.IsDescendentOf(edibleRootTransform)))
				{
					edibleGraspTransform = value;
				}
				else if(edibleRootTransform == null)
				{
					Debug.Warning("Must specify an Edible Root Transform before specifying a Grasp Transform!");
				}
				else
				{
					Debug.Warning("Edible Grasp Transform must be descended from Game Object '"+name+"'!");
				}
			}
		}
	}

	/// <summary>
	/// Falls back to this object's own transform, and the grasp node falls back to the root node,
	/// so both are never null.
	/// </summary>
	public Transform EdibleRootNode { get { return (edibleRootTransform != null) ? edibleRootTransform : transform; } }

	public Transform EdibleGraspNode { get { return (edibleGraspTransform != null) ? edibleGraspTransform : EdibleRootNode; } }

	//Query if the game object is currently being eaten
	public bool IsEaten { get { return m_killTimer != null; } }

	// Query the size of this edible.  May be null if created without the fish stats being assigned
	public float? Size { get { return (fishStats != null) ? fishStats.Size : (float?) null; } }

	//Set the frenzy tracker
	public void SetFrenzyTracker(FrenzyTracker tracker)
	{
		m_frenzyTracker = tracker;
		// A null tracker throws here, because the method is called on it straight away.
		m_frenzyTracker.RegisterFood(FoodValue);
	}

	//Notifications the fun edible has been grabbed by a tentacle
	public void GrabbedByTentacle(Transform tentacle)
	{
		m_killerTentacle = tentacle;
		m_killTimer = KILL_TIME;
		m_suckToTentacleTimer = SUCK_TIME;
		m_popTimer = POP_TIME;
		// The catch position is the start point of the suck lerp in CheckDistance.
		m_catchPosition = EdibleGraspNode.position;

		BroadcastMessage("Event", "grabbed", SendMessageOptions.DontRequireReceiver);
		// OnEaten fires at the grab, before any timer has run down.
		OnEaten(this);

		if(m_frenzyTracker != null) m_frenzyTracker.EatFood(FoodValue);
		if(fish != null) { fish.FishState = Creature.FishState.Struggle; }
	}
#region private methods

	void Reset(){
		Eating = Creature.EatingType.Normal;

		FoodValue = 1;
		AllowCombo = true;
		// Goes through the property, which assigns only when the value differs and accepts null.
		EdibleGraspTransform = null;
	}

	void Awake()
	{
		squid = FunGame.player.GetComponent<SquidEat>();
		fishStats = GetComponent<FishStats>();
		fish = GetComponent<Fish>();
		// Counted in Awake, so a regeneration (which re-runs Start only) does not add the food
		// again.
		FunGame.TotalFoodSpawned += FoodValue;
		// Spawn point that DisappearThenRegen moves the object back to.
		origPosition = transform.position;
		myRenderer = GetComponentInChildren<Renderer>();
		hasRegenerated = false;
	}

	// Use this for initialization
	void Start(){

		m_killTimer = null;
		m_suckToTentacleTimer = null;
		m_popTimer = null;

		// The random first delay spreads the checks of many edibles across frames. A check still
		// pending is dropped first, so a restart never runs two loops.
		CancelInvoke("CheckDistance");
		Invoke("CheckDistance", UnityEngine.Random.Range(0.2f, POP_TIME));
	}
	
	void CheckDistance()
	{
		if(isRegenerating) {
			// Returns without rescheduling, so the loop stays stopped until Start runs again.
			return;
		}

		float ouchness = 1;
		// The default ouchness of 1 makes the idle delay below fall in the random 0.2–0.3 s range.
		if(m_popTimer == null && m_killTimer == null && m_suckToTentacleTimer == null && squid != null)
		{
			ouchness = squid.TryToEatMe(this);
		}

		if(m_popTimer != null)
		{
			// While any timer runs, the check reschedules after 0.001 s, about once per frame, so
			// subtracting the frame delta counts real time.
			m_popTimer -= Time.deltaTime;
			if(m_popTimer < 0)
			{
				m_popTimer = null;
				BroadcastMessage("Event", "Eaten", SendMessageOptions.DontRequireReceiver);
				if(squid != null) { squid.FinishEatingMe(this); }

				// galleryItem
				if(FunGame.gallery == null) { FunGame.gallery = new GalleryTracker(); }
				// The GUI and the Gameplay broadcast happen only on the first find;
				// InteractWithItem runs on every pop.
				if(!FunGame.gallery.HasFoundItem(GalleryItem))
				{
					GameGUI.Gallery(GalleryItem);
					var gameplay = GameObject.Find("/Gameplay");
					Debug.Assert(gameplay != null, () => "Failed to find object 'Gameplay'!");
					if(gameplay != null)
					{
						gameplay.BroadcastMessage("Event", "GalleryItem", SendMessageOptions.DontRequireReceiver);
					}
				}
				FunGame.gallery.InteractWithItem(GalleryItem, false);
			}
		}

		if(m_killTimer != null)
		{
			m_killTimer -= Time.deltaTime;
			if(m_killTimer < 0)
			{
				m_killTimer = null;
				if (AllowCombo) {
					AwardScore ();
					Destroy(this);
					Destroy(EdibleRootNode.gameObject);
				} else {
					if(! hasRegenerated){
						AwardScore ();
					}
					// The return below skips rescheduling; the coroutine's call to Start restarts
					// the loop after the regen wait.
					StartCoroutine(DisappearThenRegen());
				}
				return;
			}
		}

		if(m_suckToTentacleTimer != null)
		{
			m_suckToTentacleTimer -= Time.deltaTime;
			// With 0.2 s left the fraction is 1 − 0.2/0.4 = 0.5, which is halfway. Vector3.Lerp
			// clamps, so a negative timer puts the node exactly on the tentacle.
			EdibleGraspNode.position = Vector3.Lerp(m_catchPosition, m_killerTentacle.position, 1 - ((float) m_suckToTentacleTimer / SUCK_TIME));

			if (m_suckToTentacleTimer < 0) {
				m_suckToTentacleTimer = null;
			}
		}
		else if (m_killTimer != null) {
			// After the suck ends, the node stays pinned to the tentacle until the kill timer
			// expires.
			EdibleGraspNode.position = m_killerTentacle.position;
		}

		if(m_popTimer == null && m_killTimer == null && m_suckToTentacleTimer == null)
		{
			// For example, an ouchness of 1000 gives a 0.5 s wait. Values at or below 600 (0.3 s)
			// use a random 0.2–0.3 s instead.
			if (ouchness / 2000 > 0.3f) {
				Invoke ("CheckDistance", ouchness / 2000);
			}else {
				Invoke("CheckDistance", UnityEngine.Random.Range(0.2f, 0.3f));
			}
		}
		else
		{
			Invoke("CheckDistance", 0.001f);
		}
	}

	IEnumerator DisappearThenRegen ()
	{
		isRegenerating = true;
		// Only the first renderer found in the children is hidden.
		myRenderer.enabled = false;
		transform.position = origPosition;
		yield return new WaitForSeconds (WorldInfo.FOOD_REGEN_TIME);
		isRegenerating = false;
		hasRegenerated = true;
		myRenderer.enabled = true;
		Start();
	}

	void AwardScore() {
		WorldInfo.instance.AddScore (WorldInfo.BASE_FOOD_SCORE);
	}

	public void MakeInedible () {
		// The next CheckDistance sees this flag and stops the loop. MakeEdible restarts it through
		// Start, which also clears any running timers.
		isRegenerating = true;
	}

	public void MakeEdible () {
		isRegenerating = false;
		Start ();
	}

#endregion
}
