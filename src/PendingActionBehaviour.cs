/*
 * Each frame, checks whether its pending action is ready. Once it is, the component runs the
 * action, logs any exception, and removes itself in the finally block. A null action is removed
 * immediately.
 */
using UnityEngine;

using FenvaVel.Action;

public class PendingActionBehaviour : MonoBehaviour {
    public PendingAction PendingAction;

    void Update() {
        if(PendingAction != null) {
            if(PendingAction.Ready) {
                try {
                    PendingAction.PerformActions();
                } catch(System.Exception e) {
                    Debug.LogError(e);
                } finally {
                    Destroy(this);
                }
            }
        } else {
            Destroy(this);
        }
    }
}
