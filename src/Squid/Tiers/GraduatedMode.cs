/*
 * Moves a creature between grades over time. A Commencement gates the start: Now is always ready,
 * and WhenNoDanger is ready only while the player is outside a buffered camera-frustum width of
 * the target. Graduation is a state machine (Waiting, Commenced, then Complete or Aborted) stepped
 * by Update, and its subclasses set the complete or abort flags in OnUpdate. Immediate finishes on
 * commencement. Gradual changes z depth at a fixed speed. AsGameObjApproaches ties depth to how
 * close another object is. All of them write the target's PendingGrade, Grade, FogIntensity and z
 * position.
 */
using FenvaVel.Unity;
using Squid.Extensions;
using System;
using UnityEngine;
using Debug = FenvaVel.Debug;

namespace Squid.Tiers
{
	public abstract class Commencement
	{
 	    public abstract bool Ready { get; }
    
		protected Commencement() {}

 	    public virtual void Update(FishStats target) {}

		public class Now : Commencement
		{
			public Now() {}

			public override bool Ready { get { return true; } }
		}
 	    
		public class WhenNoDanger : Commencement
		{
			private const float BufferFrustrumRatio = 1.2f;

 	        readonly LookAtTarget lookAtTarget;
 	        private bool          noDanger;

			public WhenNoDanger()
			{
				lookAtTarget = Camera.main.GetComponent<LookAtTarget>();
			}

			public override void Update (FishStats target)
			{
				// Stays true when the camera has no LookAtTarget, so such a gate is always ready.
				noDanger = true;

				if(lookAtTarget != null)
				{
					var targetDistSqr = FenvaVel.Unity.Math.Vector.TwoDSqrMagnitude(FunGame.player.transform.position-target.transform.position);
					var dangerRadius = lookAtTarget.GetFrustrumWidth(target.transform.position.z) * BufferFrustrumRatio;
					
					// Compares squared distances to avoid a square root. For example, a frustum
					// width of 10 gives a radius of 12, so the player must be at least 12 units
					// away.
					if(targetDistSqr < dangerRadius*dangerRadius) {
						noDanger = false;
					}
				}
			}

			public override bool Ready { get { return noDanger; } }
		}
	}

	public abstract class Graduation
	{
		private readonly FishStats target;
		private readonly Grade grade;
		private readonly Commencement commencement;

		private State state;
		private bool complete;
		private bool abort;

		public Graduation(FishStats target, Grade grade, Commencement commencement)
		{
			this.target = target;
			this.grade = grade;
			this.commencement = commencement;
		}

		public FishStats Target { get { return target; } }
		public Grade Grade { get { return grade; } }

		public bool IsComplete { get { return state == State.Complete; } }
		public bool IsAborted { get { return state == State.Aborted; } }
		/// <summary>
		/// Compared with the target's current grade, so after completion both this and IsPromotion
		/// are false.
		/// </summary>
		public bool IsDemotion { get { return Grade < target.Grade; } }
		public bool IsPromotion { get { return Grade > target.Grade; } }

		/// <summary>
		/// Both states can run in one call. Immediate sets complete during commencement and so
		/// reaches Complete on its first Update.
		/// </summary>
		public void Update(float deltaTime)
		{
			if(state == State.Waiting)
			{
				if(commencement != null) { commencement.Update(target); }
				if(commencement == null || commencement.Ready)
				{
					state = State.Commenced;
					OnCommencement();
				}
			}
			if(state == State.Commenced)
			{
				OnUpdate(deltaTime);
				// Abort wins if both flags are set. A flag set while Waiting takes effect only
				// after commencement and one OnUpdate.
				if(abort) 
				{
					state = State.Aborted;
					OnAborted();
				}
				else if (complete)
				{
					state = State.Complete;
					OnComplete();
				}
			}
		}

		public void Abort() { abort = true; }

		protected float DesiredDepth { get { return grade.Depth(); } }

		protected void SetDepth(float depth) { target.transform.position = new Vector3(target.transform.position.x,target.transform.position.y,depth); }

		protected float SetAppearanceProgress(float appearanceProgress)
		{
			var appearanceThreshold = Grade.Appearance ();
 	        // Lerps from 1−a to a. For example, an appearance of 0.8 gives 0.2 at progress 0 and
 	        // 0.8 at progress 1.
 	        target.FogIntensity = Mathf.Lerp (1.0f - appearanceThreshold, appearanceThreshold, appearanceProgress);
			return target.FogIntensity.Value;
		}

		protected virtual void OnCommencement()
		{
			target.PendingGrade = Grade;
			SetAppearanceProgress(0);
			// Decided against the grade still held, before OnComplete overwrites it.
			if (target.HasGrade) { target.BroadcastMessage("Event",(Grade > target.Grade) ? "BeginPromotion" : "BeginDemotion"); }
 	    }

		protected virtual void OnUpdate(float deltaTime) { }

		protected virtual void OnComplete()
		{
			target.PendingGrade = null;
			target.Grade = Grade;
			// Snaps fog and depth to their final values whatever the last step reached.
			SetAppearanceProgress(1.0f);
			SetDepth(DesiredDepth);
		}

		protected virtual void OnAborted()
		{
			target.PendingGrade = null;
		}
 	    
		public class Immediate : Graduation
		{
			public Immediate (FishStats target, Grade grade, Commencement commencement) 
				: base(target,grade,commencement) {}
 	        
			protected override void OnCommencement ()
			{
				base.OnCommencement ();
 	            complete = true;
 	        }
 	    }

		public class Gradual : Graduation
		{
			private const float MinChangeDepthSpeed =  0.5f;
			private const float DefaultChangeDepthSpeed = 2.0f;

			private float changeDepthSpeed;

 	        private float startDepth;
 	        private float t;
 	        
			public Gradual(FishStats target, Grade grade, Commencement commencement)
				: this(target,grade,DefaultChangeDepthSpeed,commencement) {}

 	        public Gradual(FishStats target, Grade grade, float changeDepthSpeed, Commencement commencement)
 	            : base (target,grade,commencement)
			{
				Debug.Assert( 
					changeDepthSpeed >= MinChangeDepthSpeed, 
					() => "Change depth speed " + changeDepthSpeed + "' is below minimum allowable " + MinChangeDepthSpeed + "!" );
				// Clamped, so the speed stays at least 0.5 even if the assertion does not stop
				// execution.
				this.changeDepthSpeed = Mathf.Max(changeDepthSpeed, MinChangeDepthSpeed);
 	        }

			protected override void OnCommencement ()
			{
				base.OnCommencement ();
				startDepth = target.transform.position.z;
			}
 	        
			protected override void OnUpdate (float deltaTime)
			{
				base.OnUpdate (deltaTime);

 	            // For example, a start of 0, a target of 6 and speed 2 take 3 s, so a 0.1 s step
 	            // adds 1/30 to t. Mathf.Lerp clamps any overshoot past 1.
 	            var timeToReachDesiredDepth = Mathf.Abs(DesiredDepth-startDepth)/changeDepthSpeed;
 	            t += (deltaTime/timeToReachDesiredDepth);
 	            var dep = Mathf.Lerp(startDepth, DesiredDepth, t);
 	            SetDepth(dep);
 	            SetAppearanceProgress(t);
 	            if(t >= 1) { complete = true; }
 	        }
 	    }

		public class AsGameObjApproaches : Graduation
		{
			private readonly Vector3 targetOffset;
			private readonly GameObject gameObj;
			private readonly float? maxChangeDepthSpeed;

 	        private float startDepth;
 	        
			public AsGameObjApproaches(FishStats target, Grade grade, GameObject gameObj, Commencement commencement)
				: this(target,grade,gameObj,null,commencement) {}
 	        public AsGameObjApproaches(FishStats target, Vector2 targetOffset, Grade grade, GameObject gameObj, Commencement commencement)
				: this(target,targetOffset,grade,gameObj,null,commencement) {}

 	        public AsGameObjApproaches(FishStats target, Grade grade, GameObject gameObj, float? maxChangeDepthSpeed, Commencement commencement)
				: this(target,Vector2.zero,grade,gameObj,maxChangeDepthSpeed,commencement) {}
			public AsGameObjApproaches(FishStats target, Vector2 targetOffset, Grade grade, GameObject gameObj, float? maxChangeDepthSpeed, Commencement commencement)
				: base (target,grade,commencement)
			{
				this.targetOffset = targetOffset;
				this.gameObj = gameObj;
				this.maxChangeDepthSpeed = maxChangeDepthSpeed;
			}

 	        protected override void OnCommencement ()
			{
				base.OnCommencement ();
				startDepth = target.transform.position.z;
			}
 	        
			protected override void OnUpdate (float deltaTime)
			{
				base.OnUpdate (deltaTime);

 	            var targetPos = target.transform.position + targetOffset;
 	            var distFromMonster = FenvaVel.Unity.Math.Vector.TwoDMagnitude(gameObj.transform.position - targetPos);
 	            // The value is 0 at the start radius and 1 at the end radius. With radii 10 and 2
 	            // and a distance of 6, it is (10−6)/8 = 0.5.
 	            var t = Mathf.Clamp01((target.HostileEmergeByDistanceStartRadius - distFromMonster) / (target.HostileEmergeByDistanceStartRadius - target.HostileEmergeByDistanceEndRadius));
				// Outside EMERGE mode the lerp stays at the start depth, which leads to the abort
				// below.
				var desiredDepth = target.FishMode == FishStats.Mode.EMERGE ? DesiredDepth : startDepth;
				var dep = Mathf.Lerp(startDepth,desiredDepth,t);
 	            if(maxChangeDepthSpeed.HasValue) 
				{
					// Caps each step at speed times frame time, then recomputes t from the capped
					// depth so appearance matches the real depth.
					var maxChangeDepthDelta = maxChangeDepthSpeed.Value * Time.deltaTime;
 	                if(Mathf.Abs(dep-target.transform.position.z) > maxChangeDepthDelta ) 
					{
						dep = target.transform.position.z + ( (dep > target.transform.position.z) ? maxChangeDepthDelta : -maxChangeDepthDelta );
						t = (dep - startDepth) / (DesiredDepth - startDepth);
					}
				}
 	            SetDepth(dep);
 	            SetAppearanceProgress(t);
 	            complete = (t >= 1);
 	            // Aborts whenever depth equals the start, for example when the object is still
 	            // beyond the start radius on the first update.
 	            abort = (dep == startDepth);
 	        }
 	    }

		/// <summary>
		/// Waiting is the first member and therefore the default, so each graduation starts there.
		/// </summary>
		private enum State { Waiting, Commenced, Complete, Aborted }
 	}
}
