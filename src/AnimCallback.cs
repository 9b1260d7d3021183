/*
 * Watches one named clip on an Animation component each frame and reports to a handler when it
 * finishes, loops, is interrupted or becomes invalid. OnComplete must run first: it stores the
 * targets and builds a KeepActive that keeps the animation and its skinned renderers updating.
 * Update removes the component after any report, except a loop the handler answers with false.
 * OnDestroy restores the settings only when no other AnimCallback remains on the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using FenvaVel.Unity.Anim;

public class AnimCallback : MonoBehaviour {
	public enum Complete {
		None,
		Finished,
		Interrupted,
		Looping,
		Invalid
	}
	
	public delegate Boolean CompleteHandler(Animation component, String name, Complete complete);
	
	private Animation animComponent;
	private String animName;
	private CompleteHandler handler;
	private KeepActive keepActive;

    private Int32 loopCount = 1;
	private Boolean wasPlaying = false;
	
	public String AnimName {
		get {return this.animName;}
	}
	public AnimationCullingType PrevCullingType {
	    get { return this.keepActive.PrevCullingType; }
	}
    public IEnumerable<SkinnedMeshRenderer> ResetRenderers {
        get { return this.keepActive.ResetRenderers; }
    }

	public void OnComplete(Animation component, String name, CompleteHandler handler) {
        this.animComponent = component;
		this.animName = name;
		this.handler = handler;
        if (this.animComponent != null) {
            // Another callback already on this object hands over its KeepActive, so the culling
            // type saved first is kept and the renderer sets are merged.
            var animCallback = this.GetComponents<AnimCallback>().FirstOrDefault(other => other != this);
            var resetRenderers = this.animComponent.GetComponentsInChildren<SkinnedMeshRenderer>(true).Where(smr => !smr.updateWhenOffscreen).ToList();
            if (animCallback != null) {
                this.keepActive = new KeepActive(this.animComponent, animCallback.keepActive, resetRenderers);
            } else {
                this.keepActive = new KeepActive(this.animComponent, resetRenderers);
            }
        }
	}
	
	void Update() {
		var complete = Complete.None;
		if(this.animComponent == null || this.animName == null || this.handler == null) {
			complete = Complete.Invalid;
		} else if(this.gameObject != this.animComponent.gameObject) {
			complete = Complete.Invalid;
		} else {
			var state = this.animComponent[this.animName];
			if(state != null) {
		        if(state.enabled) {
					wasPlaying = true;
					// The threshold grows by one clip length per report: with length 2, reports
					// come at time 2, then at time 4.
					if(state.time >= state.length * this.loopCount) {
						complete = state.wrapMode == WrapMode.PingPong || state.wrapMode == WrapMode.Loop ? Complete.Looping : Complete.Finished;
                        this.loopCount++;
					}
		        } else if(this.wasPlaying) {
					// A clip that stopped after playing counts as finished if it reached the
					// threshold or its time is zero or less; otherwise it counts as interrupted.
					complete = state.time >= state.length * this.loopCount || state.time <= 0.0f ? Complete.Finished : Complete.Interrupted;
				}
			} else {
				complete = Complete.Invalid;
			}
		}
        if (complete != Complete.None) {
            var result = true;
            if (this.handler != null) {
                result = this.handler(this.animComponent, this.animName, complete);
            }
            if(complete != Complete.Looping || result) {
                Destroy(this);
            }
        }
	}
	
	void OnDestroy() {
        if (this.animComponent != null) {
            var animCallback = this.GetComponents<AnimCallback>().FirstOrDefault(other => other != this);
            if (animCallback == null) {
                this.keepActive.Restore();
            }
        }
	}
}
