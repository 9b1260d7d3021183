/*
 * Holds a pending action whose actions may run once every one of its boolean conditions holds. The
 * base class stores and invokes the actions, and this class only decides readiness.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FenvaVel.Logging;

namespace FenvaVel.Action {
    public class ConditionalAction : PendingAction {
        private readonly IEnumerable<Func<Boolean>> conditions = new Func<Boolean>[0];

        /// <summary>
        /// Every condition is evaluated on each read, with no early exit. A condition that throws
        /// counts as true. An empty list, as left by the parameterless constructor, makes the
        /// action ready at once.
        /// </summary>
        public override Boolean Ready {
            get {
                var mutualConditions = true;
                foreach (var condition in conditions) {
                    var result = false;
                    try {
                        result = condition();
                    } catch(Exception) {
                        result = true;
                    }
                    mutualConditions = mutualConditions && result;
                }
                return mutualConditions;
            }
        }

        public ConditionalAction() {}
        public ConditionalAction(Func<Boolean> condition, System.Action action) : this(new Func<Boolean>[] {condition}, new System.Action[] {action}) {}
        public ConditionalAction(Func<Boolean> condition, IEnumerable<System.Action> actions) : this(new Func<Boolean>[] {condition}, actions) {}
        public ConditionalAction(IEnumerable<Func<Boolean>> conditions, System.Action action) : this(conditions, new System.Action[] {action}) {}
        public ConditionalAction(IEnumerable<Func<Boolean>> conditions, IEnumerable<System.Action> actions) : base(actions) {
            this.conditions = conditions;
        }

        public override String ToString() {
            // Lists each condition as Target.Method, then appends the base class's list of
            // actions.
            return "{" + String.Join(",", Array.ConvertAll(conditions.ToArray(), condition => string.Format("{0}.{1}", condition.Target, condition.Method))) + "} -> " + base.ToString();
        }
    }
}
