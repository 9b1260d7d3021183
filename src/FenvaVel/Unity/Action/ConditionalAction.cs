/*
 * Links a conditional action to a Unity object so that the engine polls it every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace FenvaVel.Unity.Action {
    public class ConditionalAction : FenvaVel.Action.ConditionalAction {
        public ConditionalAction(Component component, System.Func<Boolean> condition, System.Action action) : this(component, new System.Func<Boolean>[] {condition}, new System.Action[] {action}) {}
        public ConditionalAction(Component component, System.Func<Boolean> condition, IEnumerable<System.Action> actions) : this(component, new System.Func<Boolean>[] {condition}, actions) {}
        public ConditionalAction(Component component, IEnumerable<System.Func<Boolean>> conditions, System.Action action) : this(component, conditions, new System.Action[] {action}) {}
        public ConditionalAction(Component component, IEnumerable<System.Func<Boolean>> conditions, IEnumerable<System.Action> actions) : base(conditions, actions) {
            // Adds a PendingActionBehaviour to the component's GameObject, which checks Ready on
            // each Update and runs the actions once. With a null component nothing is attached,
            // and no per-frame polling happens.
            if(component != null) {
                var pendingAction = component.gameObject.AddComponent<PendingActionBehaviour>();
                pendingAction.PendingAction = this;
            }
        }
    }
}
