/*
 * Defines the data and pending transitions used to switch an object between modes. SwitchableState
 * names component types and GameObjects that are turned on or off together. ModeData holds one
 * mode's settings: how its transition completes, the timing ranges, the animations, the states
 * enabled during the transition and during the mode, and the exit timer. ModeTransition subclasses
 * stand for a transition in progress, which the caller polls through Outcome. Event stays pending,
 * Timed completes after a random delay, and Anim completes or aborts when its animation ends.
 * Randomize and Cancel let the caller shift or stop a transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Debug = FenvaVel.Debug;
using Squid.JekyllAndHyde;
using FenvaVel.Unity;

namespace Squid.JekyllAndHyde
{
    [Serializable]
    public class SwitchableState
    {
        #region members

        /// <summary>
        /// Components are stored as type names and resolved with Type.GetType only when switched,
        /// so the list can be serialized.
        /// </summary>
        [SerializeField]
        public List<string> Components = new List<string>();

        [SerializeField]
        public List<GameObject> GameObjs = new List<GameObject>();

        #endregion

        #region public
        /// <summary>
        /// Empty state; ModeData's field initializers create its states this way.
        /// </summary>
        public SwitchableState()
        {
        }

        public SwitchableState(IEnumerable<string> components, IEnumerable<GameObject> gameObjs)
        {
            // Copies the given sequences into this state's own lists.
            Components.AddRange(components);
            GameObjs.AddRange(gameObjs);
        }

        public void Clear()
        {
            Components.Clear();
            GameObjs.Clear();
        }

        public void CleanComponents(IEnumerable<string> validComponents)
        {
            // Drops every stored name not found in validComponents; validComponents is searched
            // once for each stored name.
            Components.RemoveAll( component => !validComponents.Contains(component));        
        }

        public void SetEnabled(global::JekyllAndHyde jekyllAndHyde, bool enabled)
        {
            // switch components
            foreach (string componentStr in Components)
            {
                // Each name switches every component of that type on the JekyllAndHyde's object,
                // not only the first.
                SetComponentEnabled(jekyllAndHyde, componentStr, enabled);
            }

            // switch game objects
            foreach (GameObject go in GameObjs)
            {
                // Unassigned or destroyed entries compare equal to null under Unity's equality and
                // are skipped.
                if (go != null)
                {
                    go.SetTreeActive(enabled);
                }
            }
        }

        public SwitchableState Intersect(SwitchableState other)
        {
            // LINQ Intersect returns the distinct items found in both states, in this state's
            // order; for example, {A, B, B} with {B, C} gives {B}.
            return new SwitchableState(Components.Intersect(other.Components), GameObjs.Intersect(other.GameObjs));
        }

        #endregion

        #region private
        private void SetComponentEnabled(global::JekyllAndHyde jekyllAndHyde, string componentName, bool value)
        {
            // Type.GetType finds a plain type name only in the calling assembly or the core
            // library, unless the name is assembly-qualified.
            Component[] components = jekyllAndHyde.GetComponents(Type.GetType(componentName));
            foreach (Component component in components)
            {
                // the component type is only known by name, so the property is set through reflection
                PropertyInfo enabledProperty = component.GetType().GetProperty("enabled", typeof (bool));
                // Found by name with a bool return type, so any component class with a public bool
                // enabled property can be switched.
                enabledProperty.SetValue(component, value, null);
            }
        }
        #endregion
    }

    [Serializable]
    public class ModeData
    {
        // constants
        public const float TransitionCompleteTimeMinLimit   = 0.0f;
        /// <summary>
        /// Limits on the transition-complete time settings.
        /// </summary>
        public const float TransitionCompleteTimeMaxLimit   = 60.0f;
        
        public const float ExitTimeMinLimit                 = 0.0f;
        /// <summary>
        /// Limits on the exit time settings; the upper limit is 10 × 60 = 600.
        /// </summary>
        public const float ExitTimeMaxLimit                 = 10*60.0f;

        #region members

        // transition complete
        [SerializeField]
        public Trigger          TransitionCompleteTrigger;

        /// <summary>
        /// Reset sets both ends of this range to 2.0, which leaves one fixed value.
        /// </summary>
        [SerializeField]
        public float            TransitionCompleteTimeMin;

        [SerializeField]
        public float            TransitionCompleteTimeMax;

        [SerializeField]
        public String           TransitionCompleteAnim;

        // transition state
        [SerializeField]
        public SwitchableState  TransitionState             = new SwitchableState();

        // anim
        [SerializeField]
        public String           StateAnim                   = String.Empty;
            
        // state
        [SerializeField]
        public SwitchableState  State                       = new SwitchableState();
        
        // exit time
        [SerializeField]
        public bool             ExitTimer;

        [SerializeField]
        public float            ExitTimeMin;
        
        [SerializeField]
        public float            ExitTimeMax;

        #endregion

        #region public 
        public void Reset()
        {
            // Defaults to a timer-based transition with empty transition and mode states.
            TransitionCompleteTrigger    = Trigger.Timer;
            TransitionCompleteTimeMin    = 2.0f;
            TransitionCompleteTimeMax    = 2.0f;
            
            TransitionState.Clear();
            State.Clear();
            
            // Turns the exit timer on with a 5 to 10 range.
            ExitTimer                    = true;
            ExitTimeMin                  = 5.0f;
            ExitTimeMax                  = 10.0f;
        }

        public void CleanComponents(IEnumerable<string> validComponents)
        {
            TransitionState.CleanComponents(validComponents);
            State.CleanComponents(validComponents);
        }

        public void SetTransitionStateEnabled(global::JekyllAndHyde jekyllAndHyde, bool enabled)
        {
            TransitionState.SetEnabled(jekyllAndHyde, enabled);
        }

        public void SetStateEnabled(global::JekyllAndHyde jekyllAndHyde, bool enabled)
        {
            State.SetEnabled(jekyllAndHyde, enabled);
        }

        #endregion
    }

    public abstract class ModeTransition
    {
        /// <summary>
        /// The mode this transition is tied to, as shown in each subclass's ToString.
        /// </summary>
        private readonly Mode mode;

        public Mode Mode
        {
            get { return mode; }
        }

        #region constructors
        public ModeTransition(Mode mode)
        {
            this.mode = mode;
        }
        #endregion

        #region virtual methods
        public virtual TransitionOutcome Outcome
        {
            // The base never reports an outcome, so a plain transition waits for something outside
            // it.
            get { return TransitionOutcome.None; }
        }

        public virtual void Randomize()
        {
        }

        public virtual void Cancel()
        {
        }

        #endregion

        /// <summary>
        /// Event Transition
        /// </summary>
        public class Event : ModeTransition
        {
            /// <summary>
            /// Adds no completion logic; the outcome stays None until the caller acts.
            /// </summary>
            public Event(Mode mode)
                : base(mode)
            {
            }

            public override string ToString()
            {
                return "Mode '" + mode + "' awaiting for an event.";
            }
        }

        /// <summary>
        /// Timed Transition
        /// </summary>
        public class Timed : ModeTransition
        {
            private float time;
            public Timed(Mode mode, float minDelay, float maxDelay)
                : base(mode)
            {
                // Stores an absolute deadline; at Time.time 10 with both delays 2, the deadline is
                // 12.
                time = Time.time + UnityEngine.Random.Range(minDelay, maxDelay);
            }

            public override TransitionOutcome Outcome
            {
                get
                {
                    // Strictly greater, so the deadline frame itself still reports None.
                    return Time.time > time
                        ? TransitionOutcome.Complete
                        : TransitionOutcome.None;
                }
            }

            public override void Randomize()
            {
                // Scales the remaining time by a random factor from 0 to 1; with the deadline at
                // 15 and the time now 10, a factor of 0.4 moves it to 12. A deadline already past
                // stays at or before now.
                time = Time.time + (time - Time.time) * UnityEngine.Random.Range(0.0f, 1.0f);
            }

            public override string ToString()
            {
                // Shows the seconds remaining to two decimals, negative once the deadline has
                // passed.
                return "Mode '" + mode + "' in: " + (time - Time.time).ToString("0.00");
            }
        }

        /// <summary>
        /// Anim Transition
        /// </summary>
        public class Anim : ModeTransition
        {
            private readonly Fish fish;
            private readonly AnimHelper animHelper;

            private readonly String animName;

            /// <summary>
            /// Set only when the animation is played through a Fish; Cancel uses it to stop the
            /// request.
            /// </summary>
            private readonly Fish.IAnimRequestHandle fishAnimRequest;

            /// <summary>
            /// Written by the completion callback; stays None while the animation runs.
            /// </summary>
            private TransitionOutcome outcome = TransitionOutcome.None;

            public Anim(Mode mode, Fish fish, AnimHelper animHelper, String animName)
                : base(mode)
            {
                // The constructor still runs on after these asserts and skips playback when the
                // name is empty.
                Debug.Assert(animHelper != null, "Null AnimHelper for transition to mode '" + mode + "'!");
                Debug.Assert(!string.IsNullOrEmpty(animName), "Invalid anim name '" + (animName ?? "Null") + "' for transition to mode '" + mode + "'!");

                this.fish = fish;
                this.animHelper = animHelper;
                this.animName = animName;

                // A Fish is preferred; the AnimHelper is used only when no Fish is given.
                if (!string.IsNullOrEmpty(this.animName))
                {
                    if (this.fish != null)
                    {
                        // The Fish plays the animation at once; the callback marks Finished as
                        // Complete and any other completion as Aborted.
                        fishAnimRequest = this.fish.PlayAnim(this.animName, Fish.PlayTime.Immediate, AnimUtil.WrapMode.OnceAndForget, (Fish.IAnimRequestHandle request, Fish.PlayCompletion completion) =>
                            {
                                Debug.Assert(request.AnimName == this.animName, () => { return "Anim request '" + request.AnimName + "' does not match expected name '" + this.animName + "'!"; });
                                outcome = (completion == Fish.PlayCompletion.Finished)
                                    ? TransitionOutcome.Complete
                                    : TransitionOutcome.Aborted;
                            });
                    }
                    else if (this.animHelper != null)
                    {
                        this.animHelper.SetAnim(this.animName, AnimUtil.WrapMode.Once, new AnimHelper.AnimParams[] 
                        {
                            new AnimHelper.AnimParams.Callback(new AnimCallback.CompleteHandler(delegate(Animation component, string name, AnimCallback.Complete complete) {
                                Debug.Assert(complete != AnimCallback.Complete.Looping, "Transition animation '" + name + "' should not be looping!");
                                // Looping counts as Complete so the transition still ends, even
                                // though the assert above flags it.
                                outcome = (complete == AnimCallback.Complete.Finished || complete == AnimCallback.Complete.Looping)
                                    ? TransitionOutcome.Complete
                                    : TransitionOutcome.Aborted;
                                return true;
                            }))
                        });
                    }
                }
            }

            public override TransitionOutcome Outcome
            {
                get { return outcome; }
            }

            public override void Randomize()
            {
                // Jumps the AnimHelper animation to a random point within its length, so the
                // remaining play time varies.
                if (this.animHelper != null && !string.IsNullOrEmpty(this.animName))
                {
                    float? animLength = animHelper.GetLength(animName);
                    Debug.Assert(animLength.HasValue, "Failed to find anim length for '" + animName + "'!");
                    if (animLength.HasValue)
                    {
                        float jumpTime = UnityEngine.Random.Range(0.0f, animLength.Value);
                        animHelper.SetAnimTime(this.animName, jumpTime);
                    }
                }
            }

            public override void Cancel()
            {
                // Cancels only a request still pending and started through a Fish; finished or
                // AnimHelper animations are left alone.
                if (outcome == TransitionOutcome.None && fishAnimRequest != null)
                {
                    fishAnimRequest.Cancel();
                }
            }

            public override string ToString()
            {
                if (this.animHelper == null || string.IsNullOrEmpty(this.animName))
                {
                    return "Mode '" + mode + "' with invalid anim data.";
                }

                float? time = this.animHelper.GetTime(this.animName);
                float? length = this.animHelper.GetLength(this.animName);

                // Shows "?" for the time or length when the AnimHelper cannot report it.
                return string.Format("Mode '{0}' for anim: {1} {2}/{3}", mode, animName, time.HasValue ? time.Value.ToString("0.00") : "?", length.HasValue ? length.Value.ToString("0.00") : "?");
            }
        }
    }
}
