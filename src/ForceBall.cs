using FenvaVel.Unity;
using UnityEngine;

public class ForceBall : MonoBehaviour, IForce{
	public float Force;
	public bool toggleable;
	public float preWarmTime;//overall initial time delay effecting state change for toggleable balls- this would effect constant balls from coming on "preWarmTime" seconds after the script is attached
	public float onTime;
	public float offTime;
	float timer;
	float preWarmTimer;
	MeshRenderer toggleMeshRenderer;
	Collider toggleCollider;
	static int layerMask = 0;
	bool on = true;
	ForceballResponder forceBallResponder;

	private void Awake() {
		// bitmask for CheckSphere; static, so each Awake rewrites it for every ball
		layerMask = 1 << LayerMask.NameToLayer("Squid");
		toggleMeshRenderer = GameObjUtil.GetUniqueComponentInChildren<MeshRenderer> (this.gameObject);
		toggleCollider = GameObjUtil.GetUniqueComponentInChildren<Collider> (this.gameObject);
		// FunGame.player must exist before this Awake runs
		forceBallResponder = GameObjUtil.GetUniqueComponentInChildren<ForceballResponder> (FunGame.player);
	}

	// Update is called once per frame
	void Update () {
		//if the force ball is toggle-able
		if (toggleable) {
			//pre-warm time accumulation
			preWarmTimer+= (preWarmTimer < preWarmTime)?Time.deltaTime:0;
			//wait till we reach the pre-warm time- if these things are constant and we dont wait pre-warmd, then they will be active for odd durations when the script is attached to the gameobj
			if(preWarmTimer >= preWarmTime){
				//tick timercondition
				timer+= Time.deltaTime;
				//if the switch is in an on-state, wait for on-time and switch to an off-state
				if(on){
					if(timer >= onTime){
						//remove time, go to off
						timer-= onTime;
						on = false;
						toggleMeshRenderer.enabled = false;
						toggleCollider.enabled = false;
						// the responder is removed explicitly here rather than relying on the
						// trigger callbacks
						forceBallResponder.RemoveInfluence(this);
					}
				}
				//otherwise wait for offtime, go to on
				else{
					if(timer >= offTime){
						//remove time, go to on
						timer-= offTime;
						on = true;
						toggleMeshRenderer.enabled = true;
						toggleCollider.enabled = true;
						//if we are in range, add this ball to the squid responder list
						if(Physics.CheckSphere(transform.position, transform.localScale.x*0.5f, layerMask)){
							FenvaVel.Debug.Log(Squid.Channel.ForceBalls, transform.localScale.ToString());
							forceBallResponder.AddInfluence(this);
						}
					}
				}
			}
		}
	}

	public bool	IsBigEnough(){
		return false;
	}

	public bool	IsGrowthGate(){
		return false;
	}

	public float GetInfluence(Vector3 point){
		Vector3 dif = point - transform.position;
		float dist = dif.sqrMagnitude;
		float maximum = 0.5f * transform.localScale.x;
		// compares squared lengths so points outside the sphere return before the square root; the
		// radius is half of localScale.x
		if(dist > maximum*maximum){
			return 0;
		}
		// falloff is cos(d/r * pi/2): 1 at the centre, 0 at the edge; e.g. scale 4, radius 2,
		// point 1 away gives cos(pi/4) ≈ 0.707
		float dot = (point- transform.position).magnitude / maximum;
		float angle = dot * Mathf.PI * 0.5f;
		return Mathf.Cos(angle);
	}	

	/// <summary>
	/// rotating Vector3.up by z-90 makes the force point along +x when the ball has no rotation
	/// </summary>
	public Quaternion GetDirection(){
		//get the resultant direction handling rotation
		return Quaternion.Euler( transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z-90f);
	}	

	public float GetForce(){
		return Force;
	}

	public Transform Parent {
		get { return transform.parent; }
	}

	//entry callback into a trigger region
	private void OnTriggerEnter(Collider coll){
		//if it has a responder, add this force generator to its influence
		ForceballResponder fr = coll.gameObject.GetComponent<ForceballResponder>();
		if(fr != null){
			fr.AddInfluence(this);
		}
	}	
	//exit callback from a trigger region
	private void OnTriggerExit(Collider coll){		
		//if it has a responder, remove this force generator from its influence
		ForceballResponder fr = coll.gameObject.GetComponent<ForceballResponder>();
		if(fr != null){
			fr.RemoveInfluence(this);
		}
	}
	//debug visualization
	void OnDrawGizmos(){	
		//ray in direction of force
		Gizmos.DrawRay(transform.position - GetDirection() * Vector3.up*0.5f*transform.localScale.x, GetDirection()*Vector3.up * transform.localScale.x);
		//circle in result sphere (based on localscale)
		Vector3? pre = null;					
		Vector3? curr = null;
		for(float x = 0; x < 360; x+= 3){
			pre = curr;
			curr = (Quaternion.Euler(0,0,x) * Vector3.up * 0.5f)*transform.localScale.x + transform.position;
			// the first step has no previous point, so it draws a zero-length line
			if(!pre.HasValue){
				pre = curr;
			}
			Gizmos.DrawLine(pre.Value, curr.Value);			
		}
		//lines at angle 
		//direction force is pushing
		float angle = GetDirection().eulerAngles.z;
		//tip of ball
		Vector3 v = transform.position + Quaternion.Euler(0,0,angle) * Vector3.up * 0.5f*transform.localScale.x;
		//arrowhead pointing up
		Vector3 left = transform.position + Quaternion.Euler(0,0,angle+20) * Vector3.up * 0.3f*transform.localScale.x;
		Vector3 right = transform.position + Quaternion.Euler(0,0,angle-20) * Vector3.up * 0.3f*transform.localScale.x;
		//draw arrows
		Gizmos.DrawLine(v, left);			
		Gizmos.DrawLine(v, right);
	}
}
