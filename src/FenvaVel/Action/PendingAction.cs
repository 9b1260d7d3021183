/*
 * Base for actions that wait for a readiness test defined by subclasses.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace FenvaVel.Action {
    public abstract class PendingAction {
        public abstract Boolean Ready { get; }
        /// <summary>
        /// Constructors add each given action to this event, so PerformActions invokes them in the
        /// order they were given.
        /// </summary>
        public event System.Action Actions;

        public PendingAction() {}
        public PendingAction(System.Action action) : this(new System.Action[] {action}) {}
        public PendingAction(IEnumerable<System.Action> actions) {
            foreach (var action in actions) {
                Actions += action;
            }
        }

        public void PerformActions() {
            if (Actions != null) {
                Actions();
            }
        }

        public override String ToString() {
            return "{" + String.Join(",", Array.ConvertAll(Actions.GetInvocationList(), action => string.Format("{0}.{1}", action.Target, action.Method))) + "}";
        }
    }
}
