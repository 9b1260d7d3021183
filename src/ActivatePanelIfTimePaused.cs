using UnityEngine;
using System.Collections;

public class ActivatePanelIfTimePaused : MonoBehaviour
{
    /// <summary>
    /// What manager to use to tell the given panel what to do
    /// </summary>
    public UIPanelManager Manager;
    /// <summary>
    /// What panel to tell to bring in
    /// </summary>
    public UIPanel Panel;


    // Validate the setup of our components
    void Awake ()
    {
        // Verify the manager
        FenvaVel.Debug.Assert(Manager != null, "No Panel Manager specified for '" +name+ "'!");
        // Verify the panel
        FenvaVel.Debug.Assert(Panel != null, "No Panel specified for '" + name + "'!");
    }

    /// <summary>
    /// Only acts while Time.timeScale is zero or below; with time running, enabling this does
    /// nothing. Both references must be set, since Awake only asserts them.
    /// </summary>
    void OnEnable()
    {
        // Have the manager bring us up.  Do it when enabled to get around the time of disabled issue...
        if(Time.timeScale <= 0 && Manager != null && Panel != null)
        {
            // Wait a frame in case there is code that needs to enable us for a frame...
            StartCoroutine(BringInPanel(Panel, 1));
        }
    }


    /// <summary>
    /// Yields one frame per count, so 1 waits exactly one frame; zero or less brings the panel in
    /// at once.
    /// </summary>
    IEnumerator BringInPanel(UIPanel panel, int frames)
    {
        // Wait given frames
        while(frames-- > 0)
        {
            yield return null;
        }

        // Draw the given panel
        Manager.BringInImmediate(Panel);
    }
}
