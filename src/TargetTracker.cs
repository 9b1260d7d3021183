/*
 * Keeps a list of registered Plankton and reports the first one currently clicked, caching the
 * answer for the rest of the frame. The list is created in Start, so Register, Unregister and
 * GetTarget need Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetTracker : MonoBehaviour 
{
    List<Plankton> targets;

    public void Register( Plankton target ) {
        targets.Add( target );
    }

    public void Unregister( Plankton target ) {
        targets.Remove( target );
    }

    void Start () {
	    targets = new List<Plankton>();

    }
    float getTargetTime = 0;
    Plankton currentTarget = null;
	// Update is called once per frame
	void Update () {
	    
	}

    public GameObject GetTarget() {
        // An unchanged Time.time means the same frame, so later calls reuse the cached target, or
        // return null.
        if( Time.time == getTargetTime ) {
            if( currentTarget == null ) return null;
            return currentTarget.gameObject;
        }
        getTargetTime = Time.time;

        foreach( Plankton p in targets ) {
            if( p.IsClicked() ) {
                currentTarget = p;
                return p.gameObject;
            }
        }

        currentTarget = null;
        return null;
    }
}
