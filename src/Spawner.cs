using FenvaVel.Unity;
using static FenvaVel.Unity.Editor.Gizmos;
using FenvaVel.Unity.Math;
using static FenvaVel.Unity.Types;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**************************************************************************************************
 * A Spawner object manages the spawning of prefab GameObjs within the defined constraints.
 *  Range constraints:	Constrains randomization of spawning locations to a donut shape as defined
 *						by MinRadius and MaxRadius.
 *  Source constraints:	Assumes to spawn in relation to an object's position, rather than its own.
 *
 *  Usage:				By default, the Object prefab is spawned Count times when the game starts.
 *						Disabling the Auto flag will stop spawning, and the Spawn() function must
 *						be called to actually spawn objects.
 **************************************************************************************************/
[AddComponentMenu("Spawning/Spawner")]
public class Spawner : MonoBehaviour
{
    public int Count = 1;
    public bool Auto = true;
    public FrenzyTracker FrenzyTrackerBar;
    public Spawnable Object;

    public bool DisableOffscreen = true;

    public Squid.Spawning.SourceType Source = Squid.Spawning.SourceType.Location;
    public GameObject SourceObject;

    public Vector3 SourceObjectOffset;

    public Squid.Spawning.Distribution Distribution = Squid.Spawning.Distribution.Square;

    /// <summary>Min search radius to spawn objects, in units. Circle and Square modes only! </summary>
    public const float RadiusMinLimit = 0;
    public float MinRadius = 0;
    private static System.Random rnd = new System.Random();

    /// <summary>Max search radius to spawn objects, in units. Circle and Square modes only! </summary>
    public const float RadiusMaxLimit = 40;
    public float MaxRadius = 1;

    public const float DisablingMinLimit = 0;
    public const float DisablingMaxLimit = 40;
    public float MoveOffscreenBuffer = 8;
    public float ReturnOnscreenBuffer = 3;

    public const float GizmoRadiusMinLimit = 0;
    public const float GizmoRadiusMaxLimit = 5;
    public float GizmoSize = 0.5f;
    public Color GizmoColor = Color.red;

    private LookAtTarget lookAtTarget;

    [SerializeField, HideInInspector]
    private List<OffsetPlacement> blueprint = new List<OffsetPlacement>();
    /// <summary>
    /// Pads the stored list up to Count and trims it to max(Count*2, 16) so spare entries survive a
    /// small reduction of Count. For example, Count 3 keeps up to 16 entries but returns the first
    /// 3. A negative Count is clamped to 0 here.
    /// </summary>
    public ICollection<OffsetPlacement> Blueprint {
        get {
            Count = Mathf.Max( 0, Count );
            while( blueprint.Count < Count ) {
                blueprint.Add( new OffsetPlacement() );
            }
            int maxSize = Mathf.Max( Count * 2, 16 ); // HACK: Keep a buffer of OffsetPlacement objs
            if( blueprint.Count > maxSize ) {
                blueprint.RemoveRange( maxSize, blueprint.Count - maxSize );
            }
            return blueprint.GetRange( 0, Count );
        }
    }

    private List<SpawnPack> spawns = new List<SpawnPack>();
    private static List<Spawner> sSpawners = new List<Spawner>();

    private bool warnedAboutDistribution;
    private bool isOffscreen;

    public bool IsOffscreen { get { return isOffscreen; } }

    /// <summary>
    /// Returns nothing and records nothing when Object is unset, or when the source is Object but
    /// SourceObject is missing. Each successful call adds a new SpawnPack, so calling it repeatedly
    /// accumulates packs.
    /// </summary>
    public IEnumerable<Spawnable> Spawn() {
        IEnumerable<Spawnable> spawnables = new Spawnable[0];
        if( Object != null && ( Source != Squid.Spawning.SourceType.Object || SourceObject != null ) ) {
            if( Distribution == Squid.Spawning.Distribution.Blueprint ) {
                // In Blueprint mode MaxRadius is rebuilt as the farthest spawned distance, because
                // CheckOffscreen uses it for the offscreen radius.
                MaxRadius = 0; // Calculating actual max radius, so initialize to 0
            }
            IEnumerable<GameObject> gameObjs = Squid.Spawning.Instantiate( Object.gameObject, GetSpawnPlacements, FrenzyTrackerBar );
            PostSpawn[] postSpawns = GetComponents<PostSpawn>();
            foreach( GameObject gameObj in gameObjs ) {
                if( Distribution == Squid.Spawning.Distribution.Blueprint ) {
                    MaxRadius = Mathf.Max( MaxRadius, ( gameObj.transform.position - transform.position ).magnitude );
                }
                // Spawns are parented to this spawner before the PostSpawn hooks run, so the hooks
                // see the final hierarchy.
                gameObj.transform.parent = transform;
                foreach( PostSpawn spawn in postSpawns ) {
                    spawn.Call( gameObj );
                }
            }
            // The Select is lazy, but gameObjs is a materialized list, so the SpawnPack
            // constructor fixes the membership. Every spawned prefab must carry a Spawnable,
            // otherwise the pack constructor receives null.
            spawnables = gameObjs.Select( gameObj => gameObj.GetComponent<Spawnable>() );
            SpawnPack spawnPack = new SpawnPack( spawnables );
            spawns.Add( spawnPack );
        }
        return spawnables;
    }

    /// <summary>
    /// Forces every registered spawner's packs active, regardless of the offscreen state.
    /// </summary>
    public static void ActivateAll() {
        foreach( Spawner spawner in sSpawners ) {
            if( spawner != null ) {
                spawner.SetSpawnsActive( true );
            }
        }
    }

    /// <summary>
    /// Editor reset back to the field defaults. Blueprint entries are reset in place, not removed.
    /// </summary>
    void Reset() {
        FrenzyTrackerBar = null;
        Object = null;
        Count = 1;
        Auto = true;
        DisableOffscreen = true;
        Source = Squid.Spawning.SourceType.Location;
        SourceObject = null;
        SourceObjectOffset = Vector3.zero;
        Distribution = Squid.Spawning.Distribution.Square;
        MinRadius = 0;
        MaxRadius = 1;
        MoveOffscreenBuffer = 8;
        ReturnOnscreenBuffer = 3;
        GizmoSize = 0.5f;
        GizmoColor = Color.red;

        foreach( OffsetPlacement offset in blueprint ) {
            offset.Reset();
        }
    }

    void Awake() {
        // Registered here and unregistered in OnDestroy, which keeps sSpawners in step with the
        // live spawners that ActivateAll walks.
        sSpawners.Add( this );

        MinRadius = Mathf.Max( MinRadius, RadiusMinLimit );
        // Enforces MinRadius >= 0 and MaxRadius >= MinRadius at startup only. Later runtime edits
        // are not re-clamped.
        MaxRadius = Mathf.Max( MaxRadius, MinRadius );

        lookAtTarget = GameObjUtil.GetComponent<LookAtTarget>( Camera.main );
    }

	// Use this for initialization
	void Start() {
        if( Auto ) {
            Spawn();
        }
        // HACK:: Sample animations on start so that the first frame 
        // is actually the first frame, not the last frame which was sampled in the editor
        var anim = GetComponentInChildren<Animation>();
        if( anim != null ) {
            anim.Sample();
        }
    }

    // Update is called once per frame
    void Update() {
        if( DisableOffscreen ) {
            // Runs every frame. Packs whose members are all destroyed are dropped inside
            // SetSpawnsActive.
            SetSpawnsActive( !CheckOffscreen() );
        } else {
            SetSpawnsActive( true );
        }
    }

    void OnDestroy() {
        sSpawners.Remove( this );
    }
    
    /// <summary>
    /// Yields exactly Count placements. When no attempt validates, the last tried placement is
    /// still used. Blueprint mode gets one attempt because its positions are fixed.
    /// </summary>
    private IEnumerable<Placement> GetSpawnPlacements() {
        for( int i = 0; i < Count; ++i ) {
            bool validLocation = false;
            int attemptCount = 0;
            int attemptMax = ( Distribution == Squid.Spawning.Distribution.Blueprint ? 1 : 10 );
            Placement placement = new Placement();
            do {
                Vector3 origin = transform.position;
                switch( Distribution ) {
                    case Squid.Spawning.Distribution.Square:
                    case Squid.Spawning.Distribution.Circle:
                        if( Source == Squid.Spawning.SourceType.Object ) {
                            // In Object source mode the ring is centred on SourceObject plus the
                            // offset. Only the random modes read it.
                            origin = SourceObject.transform.position + SourceObjectOffset;
                        }
                        placement.Position = GetRandomLocation() + origin;

                        break;

                    case Squid.Spawning.Distribution.Blueprint:

                        // Blueprint is rebuilt on every access, so ElementAt costs a list copy per
                        // spawn.
                        OffsetPlacement offset = Blueprint.ElementAt( i );

                        placement.Position = offset.GetWorldPosition( transform );
                        placement.Rotation = offset.GetWorldRotation( transform );
                        break;
                }
                    
                // Not in solid ground?
                validLocation = Squid.Spawning.ValidateLocation( origin, ref placement.Position, 0.5f );
                if( validLocation ) {
                    break;
                }
            } while( ++attemptCount < attemptMax );

            yield return placement;
        }
    }

    /// <summary>
    /// Returns an XY offset with z = 0, through the implicit Vector2-to-Vector3 conversion.
    /// </summary>
    private Vector3 GetRandomLocation() {
        Vector2 positionRelInfinity = Vector2.zero;
        switch( Distribution ) {
            // Get polar coordinates and multiply x by 360 degrees
            case Squid.Spawning.Distribution.Circle:
                // The radius is uniform in [MinRadius, MaxRadius), so points crowd toward the
                // inner edge in area terms.
                float radius = (float)rnd.NextDouble() * ( MaxRadius - MinRadius ) + MinRadius;
                float degrees = (float)rnd.NextDouble() * 360f;
                positionRelInfinity = Vector.FromPolar( radius, degrees );
                break;

            // Randomly generate square locations until location is >= to minimum bound
            case Squid.Spawning.Distribution.Square:
                do
                {
                    float x = (float)rnd.NextDouble() * MaxRadius * 2 - MaxRadius;
                    float y = (float)rnd.NextDouble() * MaxRadius * 2 - MaxRadius;
                    positionRelInfinity = new Vector2( x, y );
                }
                while ( MinRadius < MaxRadius && Mathf.Abs( positionRelInfinity.x ) < MinRadius && Mathf.Abs( positionRelInfinity.y ) < MinRadius );
                // With no room between the two squares the point is pushed out onto the outer one.
                if( MaxRadius > 0 && MinRadius >= MaxRadius ) {
                    positionRelInfinity *= MaxRadius / Mathf.Max( Mathf.Abs( positionRelInfinity.x ), Mathf.Abs( positionRelInfinity.y ) );
                }
                break;
        }

        return positionRelInfinity;
    }

    private void SetSpawnsActive( bool active ) {
        spawns.RemoveAll( spawn => spawn.ObjCount == 0 );

        foreach( SpawnPack spawn in spawns ) {
            spawn.Active = active;
        }
    }

    /// <summary>
    /// Hysteresis: leaving the screen needs distance &gt; frustum width + MaxRadius + 8, while
    /// returning needs only &lt; ... + 3. For example, with width 10 and MaxRadius 1 the thresholds
    /// are 19 and 14, which stops flicker at the boundary.
    /// </summary>
    private bool CheckOffscreen() {
        bool isOffscreen = false;
        // With no LookAtTarget on the main camera, the spawner is always treated as onscreen.
        if( lookAtTarget != null ) {
            Vector3 viewToObj = lookAtTarget.transform.position - transform.position; // Find the difference between the camera position and the object in world space.
            viewToObj.z = 0;    // Make sure to ignore any Z offset... since we're looking orthographically, 
                                // it shouldn't affect the size of the camera view

            // Calculate the radii of the spawn volume and frustrum in world space
            float viewRadius = lookAtTarget.GetFrustrumWidth() + MaxRadius;
            float disableRadius = viewRadius + ( this.isOffscreen ? ReturnOnscreenBuffer : MoveOffscreenBuffer ); // Use ReturnOnscreenBuffer if we were already offscreen

            // Determine if the squared magnitude of the difference between object positions is farther than the radius that we are allowing
            isOffscreen = ( viewToObj.sqrMagnitude > disableRadius * disableRadius );
        }
        this.isOffscreen = isOffscreen;
        return this.isOffscreen;
    }

    void OnDrawGizmos() {
        if( GizmoSize > 0 ) {
            using( new SetColor( GizmoColor ) ) {
                Gizmos.DrawSphere( transform.position, GizmoSize );
            }
        }
    }

    void OnDrawGizmosSelected() {
        using( new SetColor( GizmoColor ) ) {
            switch( Distribution ) {
                case Squid.Spawning.Distribution.Circle:
                    Gizmos.DrawWireSphere( transform.position, MinRadius );
                    Gizmos.DrawWireSphere( transform.position, MaxRadius );
                    break;

                case Squid.Spawning.Distribution.Square:
                    Gizmos.DrawWireCube( transform.position, new Vector3( MinRadius * 2f, MinRadius * 2f, MinRadius * 2f ) );
                    Gizmos.DrawWireCube( transform.position, new Vector3( MaxRadius * 2f, MaxRadius * 2f, MaxRadius * 2f ) );
                    break;

                case Squid.Spawning.Distribution.Blueprint:
                    break;

                default:
                    if( !warnedAboutDistribution ) {
                        warnedAboutDistribution = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The group of objects from one Spawn call. Each member gets a back-reference to the pack.
    /// </summary>
    public class SpawnPack : IEnumerable<SpawnPack.SpawnObj> {
        private readonly List<SpawnObj> spawnObjs = new List<SpawnObj>();

        public SpawnPack( IEnumerable<Spawnable> gameObjs ) {
            spawnObjs.AddRange( gameObjs.Select( gameObj => new SpawnObj( gameObj ) ) );
            foreach( SpawnObj spawnObj in spawnObjs ) {
                spawnObj.Spawnable.SpawnPack = this;
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return spawnObjs.GetEnumerator(); }

        public bool Active {
            set {
                // Ditch dead references
                spawnObjs.RemoveAll( spawnObj => spawnObj.Destroyed == true );

                // Set active flag
                foreach( SpawnObj spawnObj in spawnObjs ) {
                    spawnObj.Active = value;
                }
            }
        }

        public int ObjCount { get { return spawnObjs.Count; } }
        public IEnumerator<SpawnObj> GetEnumerator() { return spawnObjs.GetEnumerator(); }

        /// <summary>
        /// Tracks one spawned object's active state. A deactivated object keeps a tree snapshot
        /// that is restored on reactivation.
        /// </summary>
        public class SpawnObj {
            private readonly Spawnable spawnableObj;
            private bool active;
            private GameObjUtil.TreeSnapshot snapshot;
            private bool destroyed;

            public SpawnObj( Spawnable spawnableObj ) {
                this.spawnableObj = spawnableObj;
                this.active = true;
            }
            public Spawnable Spawnable { get { return this.spawnableObj; } }

            public bool Active {
                get { return this.active; }
                set {
                    // A null Spawnable is marked destroyed only here. That mark is kept while the
                    // active state stays unchanged.
                    if( value != this.active ) {
                        if( this.spawnableObj != null ) {
                            if( value ) {
                                // HACK: Restoration is a workaround left over from transform Pooling, and
                                //       should be removed as soon as possible.
                                this.snapshot.Restore();
                                if( this.snapshot.RequireUpdate ) {
                                    // Forces a fresh Update and FixedUpdate before the object may
                                    // be parked again.
                                    this.spawnableObj.RequireUpdate();
                                }
                                this.active = true;
                            } else if( this.spawnableObj.IsAtRest ) {
                                this.snapshot = GameObjUtil.TreeSnapshot.Create( this.spawnableObj );
                                this.spawnableObj.gameObject.SetActive( false );
                                this.active = false;
                            }
                        } else {
                            this.destroyed = true;
                        }
                    }
                }
            }

            public bool Destroyed {
                get { return this.destroyed; }
            }
        }
    }
}
