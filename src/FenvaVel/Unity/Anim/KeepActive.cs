/*
 * Forces an Animation to always animate and its listed skinned renderers to update offscreen,
 * while remembering the previous culling type so Restore can put it back.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace FenvaVel.Unity.Anim {
    public struct KeepActive {
        private readonly Animation animComponent;
        private readonly AnimationCullingType prevCullingType;
        private readonly ICollection<SkinnedMeshRenderer> resetRenderers;
        public AnimationCullingType PrevCullingType {
            get { return this.prevCullingType; }
        }
        public IEnumerable<SkinnedMeshRenderer> ResetRenderers {
            get { return this.resetRenderers; }
        }

        /// <summary>
        /// A null component is recorded as having had AlwaysAnimate.
        /// </summary>
        public KeepActive(Animation animComponent, ICollection<SkinnedMeshRenderer> resetRenderers) : this(animComponent, animComponent != null ? animComponent.cullingType : AnimationCullingType.AlwaysAnimate, resetRenderers) {          
        }
        /// <summary>
        /// Chaining keeps the other instance's saved culling type, which is the earliest one. Its
        /// renderers are merged with the new ones into a HashSet, so a renderer listed in both
        /// appears once and is reset once.
        /// </summary>
        public KeepActive(Animation animComponent, KeepActive other, ICollection<SkinnedMeshRenderer> resetRenderers) : this(animComponent, other.prevCullingType, new HashSet<SkinnedMeshRenderer>(other.resetRenderers.Union(resetRenderers))) {
        }
        public KeepActive(Animation animComponent, AnimationCullingType prevCullingType, ICollection<SkinnedMeshRenderer> resetRenderers) {
            this.animComponent = animComponent;
            this.prevCullingType = prevCullingType;
            this.resetRenderers = resetRenderers;
            
            if (this.animComponent != null) {
                this.animComponent.cullingType = AnimationCullingType.AlwaysAnimate;
                // The component is toggled off and on only when it is already enabled, so a
                // disabled component stays disabled.
                if (this.animComponent.enabled) {
                    this.animComponent.enabled = false;
                    this.animComponent.enabled = true;
                }
            }
            if(this.resetRenderers != null) {
                foreach(var smr in this.resetRenderers) {
                    smr.updateWhenOffscreen = true;
                }
            }
        }
        
        /// <summary>
        /// Reapplies the saved culling type and turns offscreen updating back off for every stored
        /// renderer.
        /// </summary>
        public void Restore() {
            if (this.animComponent != null) {
                this.animComponent.cullingType = this.prevCullingType;
                if (this.animComponent.enabled) {
                    this.animComponent.enabled = false;
                    this.animComponent.enabled = true;
                }
            }
            if(this.resetRenderers != null) {
                foreach(var smr in this.resetRenderers) {
                    // Renderers destroyed since construction compare equal to null and are
                    // skipped.
                    if(smr != null) {
                        smr.updateWhenOffscreen = false;
                    }
                }
            }
        }
    }
}
