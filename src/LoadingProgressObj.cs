using UnityEngine;

/// <summary>
/// Represents an object that is attached to LoadingProgress's CycleObjects list
/// </summary>
public class LoadingProgressObj : MonoBehaviour
{
    /// <summary>
    /// Backing variable for the master loading progress object
    /// </summary>
    private LoadingProgress master = null;

    /// <summary>
    /// The object that I am attached to...
    /// </summary>
    public LoadingProgress Master
    {
        // Get
        get { return master; }

        // Set
        set
        {
            master = value;

            // Update its status now...
            UpdateStatus();
        }
    }


    private void OnEnable()
    {
        // Update status
        UpdateStatus();
    }


    private void LateUpdate()
    {
        // Update status
        UpdateStatus();
    }


    /// <summary>
    /// Toggles only when the desired state differs from the current one, and returns the desired
    /// state. An inactive object gets no LateUpdate, so LoadingProgress reactivates every object
    /// each step to let it check again.
    /// </summary>
    private bool UpdateStatus()
    {
        bool shouldBeShown = Master != null && Master[this] == true;

        // For now, if I don't match, fix that...
        if(shouldBeShown != (enabled && gameObject.active))
        {
            gameObject.SetActive(shouldBeShown);
        }

        return shouldBeShown;
    }
}
