using System;
using UnityEngine;
using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Extentions;

/// <summary>
/// Represents the surface of the screen while in game
/// </summary>
public class GameplaySurface : MonoBehaviour
{
    /// <summary>
    /// Class about clicking
    /// </summary>
    public class ClickData
    {
        /// <summary>
        /// Time of the click
        /// </summary>
        public readonly float Time;

        /// <summary>
        /// Position of the click
        /// </summary>
        public readonly Vector3 Pos;


        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="time">Time of click</param>
        /// <param name="pos">Position of click</param>
        public ClickData(float time, Vector3 pos)
        {
            // Time holds scaled game time from Time.time, so compare it only with other Time.time
            // values.
            Time = time;
            Pos = pos;
        }
    }


    /// <summary>
    /// Delegate for on click, the given ClickData is the click data for the click and the prevClick is the last click before it
    /// </summary>
    public delegate void OnClickDelegate(ClickData click, ClickData prevClick);


    /// <summary>
    /// Whenever there is a click, this event gets invoked
    /// </summary>
    public event OnClickDelegate OnClick = (_, __) => { };


    /// <summary>
    /// Information about last click
    /// </summary>
    private ClickData prevClick = null;


    // Use this for initialization
	private void Start ()
    {
        // Find the button component
        UIButton uiButton = GameObjUtil.GetComponent<UIButton>(this);

        // If valid
        if(uiButton != null)
        {
            // Make sure we aren't overwriting another script
            FenvaVel.Debug.Assert(uiButton.scriptWithMethodToInvoke == null, () => "Overwriting button script '" + uiButton.scriptWithMethodToInvoke + "' with '" + GetType().Name + "'!");

            // Set the script method to invoke to us
            uiButton.scriptWithMethodToInvoke = this;

            // And the method to this
            uiButton.methodToInvoke = "Click";
        }

        // Find game flow
        GameFlow gameFlow = GameObjUtil.GetComponent<GameFlow>("GameFlow");

        // If valid
        if(gameFlow != null)
        {
            // Listen for when the game is paused
            gameFlow.OnPaused += Paused;
        }
	}


    private void OnDestroy()
    {
        // Don't need to detach any event listeners if we are quitting
        GameObject gameFlowObj = GameObject.Find("GameFlow");
        // Find returns null once GameFlow is gone, and then there is nothing to unsubscribe from.
        if(gameFlowObj != null)
        {
            // Get game flow, it really should still exist...
            GameFlow gameFlow = GameObjUtil.GetComponent<GameFlow>(gameFlowObj);

            // If valid
            if(gameFlow != null)
            {
                // Remove listener
                gameFlow.OnPaused -= Paused;
            }
        }
    }


    /// <summary>
    /// Game was paused, so don't bridge the gap between futile and what we did
    /// </summary>
    private void Paused()
    {
        // Clear last click
        prevClick = null;
    }


    /// <summary>
    /// The UIButton calls this through the methodToInvoke set in Start. A click within 0.01 s of
    /// the last accepted one is dropped and leaves prevClick unchanged. Listeners receive the
    /// previous click, which is null for the first click and for the first click after a pause.
    /// OnClick starts with an empty handler, so it is never null when invoked.
    /// </summary>
    private void Click()
    {
        // Don't allow a click if we had clicked recently
        if(prevClick != null && UnityEngine.Time.time - prevClick.Time < 0.01f) return;

        // Create click data
        ClickData click = new ClickData(UnityEngine.Time.time, Input.mousePosition);

        // Invoke the on click function...
        OnClick(click, prevClick);

        // Save the info on this click
        prevClick = click;
    }
}
