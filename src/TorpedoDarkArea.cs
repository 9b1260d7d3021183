/*
 * Dark area that a TorpedoRay clears; DisableDarkness turns off its collider and stops its
 * particles, child systems included.
 */
using UnityEngine;

public class TorpedoDarkArea : MonoBehaviour {
	
	public ParticleSystem darkParticles;
	public Transform[] exitWaypoints;
	
	public void DisableDarkness() {
		if(collider != null) collider.enabled = false;
		darkParticles.Stop(true);
	}
}
