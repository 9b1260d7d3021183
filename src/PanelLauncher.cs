/*
 * Pauses the game through GameFlow and brings in the panel named "Panel " plus the GoToPanel name.
 * A missing reference only fails an assertion and skips that step.
 */
using UnityEngine;
using Debug = FenvaVel.Debug;

public class PanelLauncher : MonoBehaviour
{
    public GameFlow GameFlow;
    public UIPanelManager PanelManager;

    public enum Panel
    {
        Gallery,
        Loading
    }
    public Panel GoToPanel;

    private void PauseAndLaunch()
    {
        //delegate pause with GameFlow object.
        Debug.Assert(this.GameFlow != null, () => "No GameFlow object to pause the game!");
        if (this.GameFlow != null)
        {
            this.GameFlow.Pause();
        }

        Debug.Assert(PanelManager != null, () => "No PanelManager specified!");
        if (PanelManager != null)
        {
            // For example, Gallery gives "Panel Gallery".
            PanelManager.BringInImmediate("Panel " + GoToPanel);
        }
    }
}
