/*
 * Marks a hiding spot in the scene, made of a core at the object's position and a beacon at a
 * world offset from it. Find gathers every HideNode within 50 units of a position. It then tests
 * them from nearest to farthest and returns the first whose beacon lies clear of an avoided
 * direction and can be seen along a linecast, or null if none passes. The gizmo methods draw the
 * core, the beacon and their radii in the editor, with colors chosen by the validity flags.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
[AddComponentMenu("Creatures/HideNode")]
public class HideNode : Association
{
	// const
	private const float     MaxHideNodeDist    = 50.0f;
    /// <summary>
    /// A node is rejected when the direction from the searcher to its beacon lies within this many
    /// degrees of the direction to avoid.
    /// </summary>
    private const float     MinAvoidDirDegs = 60.0f;
    /// <summary>
    /// Radius of the solid core gizmo when the core is valid.
    /// </summary>
    private const float     CoreSize        = 0.33f;
    /// <summary>
    /// Radius of the beacon gizmo when the beacon is valid.
    /// </summary>
    private const float     BeaconSize      = 0.16f;
    private const float     BeaconInvalidSize = 1.0f;
    /// <summary>
    /// Public because HideNodeUsher uses it as the distance at which a hider counts as back at the
    /// beacon; Reset also uses it as the default CoreRadius.
    /// </summary>
    public const  float     BeaconRadius    = 1.0f;

    // immutables
	private readonly Color  FillColor = Color.red;
    private readonly Color  BorderColor = Color.yellow;
    /// <summary>
    /// Magenta fill, kept apart from the normal red so invalid nodes stand out.
    /// </summary>
    private readonly Color  FillInvalidColor = new Color(1.0f, 0.0f, 1.0f);
    private readonly Color  BorderInvalidColor = Color.cyan;

    // debug variables
    public static bool      Debug = false;

    // editable variables
    public float            CoreRadius      = BeaconRadius;
	/// <summary>
	/// World-space offset of the beacon from the transform, so the beacon moves with the node.
	/// </summary>
	public Vector3          BeaconOffset;

    // static methods

    // clear rejected nodes
    
    // get nodes
    // find closest
    // ensure avoiding dir
    // ensure visible
    public static HideNode Find(Vector3 from, Vector3? avoidDir)
    {
        // Pairs each node with its squared distance from the start and keeps those under 50
        // squared (2500), which avoids square roots; a node 40 units away (1600) is kept, one 60
        // away (3600) is dropped.
        List<HideNodeAudit> hideNodesAudit = Get<HideNode>().Select(node => new HideNodeAudit(node, from)).Where(nodeData => nodeData.SqDist < MaxHideNodeDist*MaxHideNodeDist).ToList();
        
        // Stays null when the list is empty or every candidate is rejected.
        HideNode result = null;
        // loop until an accepted node was found
        while (result == null && hideNodesAudit.Count() > 0)
        {
            // Picks the remaining candidate with the smallest squared distance; on a tie the
            // strict comparison keeps the one found earlier.
            HideNodeAudit minNode = hideNodesAudit.Aggregate((curmin, node) => ((curmin == null || node.SqDist < curmin.SqDist ) ? node : curmin));
            // Removing the candidate before testing it means each node is tried once and the loop
            // ends.
            hideNodesAudit.Remove(minNode);
            // A null avoidDir skips the angle test, so only visibility decides.
            if (!avoidDir.HasValue || minNode.Node.AvoidsDir(from, avoidDir.Value))
            {
                // The linecast runs only for nodes that passed the angle test.
                if (minNode.Node.IsBeaconVisible(from))
                {
                    result = minNode.Node;
                }
            }
        }
        return result;
    }

    // private class
    private class HideNodeAudit
    {
        // members
        private readonly    HideNode    node;
        /// <summary>
        /// Computed once at construction, so a candidate's sort key stays fixed during Find's loop.
        /// </summary>
        private readonly    float       sqDist;

        // constructors
        public HideNodeAudit(HideNode node, Vector3 pos)
            :this(node, (node.transform.position - pos).sqrMagnitude)
        {
        }

        public HideNodeAudit(HideNode node, float sqDist)
        {
            this.node   = node;
            this.sqDist = sqDist;
        }

        // properties

        public HideNode Node
        {
            get
            {
                return node;
            }
        }

        public float SqDist
        {
            get
            {
                return sqDist;
            }
        }
    }

    // properties
	public Vector3 BeaconLocation
    {
        get
        {
            return transform.position + BeaconOffset;
        }
        
        set
        {
            // Turns the assigned world position back into an offset from the transform, and runs
            // verification only when the offset really changes.
            Vector3 offset = value - transform.position;
            if (offset != BeaconOffset)
            {
                BeaconOffset = offset;
                VerifyBeacon();
            }
        }
    }
    
    public Vector3 CoreLocation
    {
        get
        {
            return transform.position;
        }
    }

    public bool AvoidsDir(Vector3 from, Vector3 avoidDir)
    {
        // Measures the angle between the line to the beacon and avoidDir; with avoidDir pointing
        // east, a beacon due north (90 degrees) passes, and one 30 degrees off east fails.
        return Mathf.Abs(Vector3.Angle(BeaconLocation-from, avoidDir)) > MinAvoidDirDegs;
    }

    public bool IsBeaconVisible(Vector3 from)
    {
        // Linecast is true when a collider on the mask lies between the points, so the negation
        // means the beacon is in unobstructed sight.
        return !Physics.Linecast(from, BeaconLocation, (int)Squid.World.Layer.Mask);
    }

    public bool ShowBeacon
    {
        get { return false; } 
    }

    public bool CoreInvalid
    {
        get { return false; }
    }

    public bool BeaconInvalid
    {
        get { return false; }
    }

    public void VerifyNode()
    {
        // Checks the core before the beacon.
        VerifyCore();
        VerifyBeacon();
    }

    private void VerifyCore()
    {
    }

    private void VerifyBeacon()
    {
    }

    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor; it restores the
        // defaults and re-runs verification.
        CoreRadius     = BeaconRadius;
		BeaconOffset   = Vector3.zero;
		VerifyNode();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
		// Re-checks the beacon each time the component is enabled.
		VerifyBeacon();
    }

    private void OnDrawGizmos()
    {
       // Each draw runs inside a SetColor scope, with the color picked by whether the core is
       // invalid.
       using (new FenvaVel.Unity.Editor.Gizmos.SetColor(CoreInvalid ? FillInvalidColor : FillColor))
        {
            // An invalid core is drawn at its full CoreRadius, a valid one at the small fixed
            // CoreSize.
            Gizmos.DrawSphere(transform.position, CoreInvalid ? CoreRadius : CoreSize);
        }
        
        using (new FenvaVel.Unity.Editor.Gizmos.SetColor(CoreInvalid ? BorderInvalidColor : BorderColor))
        {
            Gizmos.DrawWireSphere(transform.position, CoreSize);
        }

        if (ShowBeacon)
        {
            using (new FenvaVel.Unity.Editor.Gizmos.SetColor(BeaconInvalid ? FillInvalidColor : FillColor))
            {
                Gizmos.DrawSphere(BeaconLocation, BeaconInvalid ? BeaconInvalidSize : BeaconSize);
            }

            using (new FenvaVel.Unity.Editor.Gizmos.SetColor(BeaconInvalid ? FillInvalidColor : FillColor))
            {
                // Draws a line from the core to the beacon, the same point as BeaconLocation.
                Gizmos.DrawLine(transform.position, transform.position + BeaconOffset);
            }

            using (new FenvaVel.Unity.Editor.Gizmos.SetColor(BeaconInvalid ? BorderInvalidColor : BorderColor))
            {
                Gizmos.DrawWireSphere(BeaconLocation, BeaconInvalid ? BeaconInvalidSize : BeaconSize);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        using (new FenvaVel.Unity.Editor.Gizmos.SetColor(CoreInvalid ? BorderInvalidColor : BorderColor))
        {
            // When selected, the real CoreRadius is drawn, which is the area HideNodeUsher uses to
            // decide the hider has reached the core.
            Gizmos.DrawWireSphere(transform.position, CoreRadius);
        }

        if (!BeaconInvalid)
        {
            using (new FenvaVel.Unity.Editor.Gizmos.SetColor(BorderColor))
            {
                // Shows BeaconRadius, the area within which a returning hider counts as back at
                // the beacon.
                Gizmos.DrawWireSphere(BeaconLocation, BeaconRadius);
            }
        }
    }
};
