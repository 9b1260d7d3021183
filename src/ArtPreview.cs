using UnityEngine;
using FenvaVel.Unity;
using FenvaVel.Extentions;

/// <summary>
/// Toggle the given setting from the metagame
/// </summary>
public class ArtPreview : MonoBehaviour
{
    /// <summary>
    /// Text object for the button
    /// </summary>
    private SpriteText text;

    /// <summary>
    /// Toggle the current value for whether or not we are previewing art or not
    /// </summary>
    public void Toggle()
    {
        // Just toggle the current value
        MetaGame.ArtPreview = !MetaGame.ArtPreview;

        // Now update the text
        UpdateTextDisplay();
    }


	// Use this for initialization
	void Start ()
    {
        // Find the text in the expected hierarchy
        Transform txtTrans = (transform.parent != null ? transform.parent.FindChild("FX_Text") : null);

        // Verify we found it
        FenvaVel.Debug.Assert(txtTrans != null, "Failed to find ArtPreview text object!");

        // If found
        if(txtTrans != null)
        {
            // Cache the text
            text = GameObjUtil.GetComponent<SpriteText>(txtTrans.gameObject);
        }

        // Now update the text
        UpdateTextDisplay();
	}


    /// <summary>
    /// Update the text on the button based on the setting
    /// </summary>
    private void UpdateTextDisplay()
    {
        // If valid
        if(text != null)
        {
            // Set the text for the button
            text.Text = MetaGame.ArtPreview ? "Preview\nOn" : "Preview\nOff";

            // Now scale it as specified
            float scale = MetaGame.ArtPreview ? 2.0f : 1.0f;

            // Label text and scale both follow MetaGame.ArtPreview, so calling this after every
            // change keeps them matched. With preview on, the label is drawn at (2, 2, 1); with it
            // off, at (1, 1, 1). Only x and y change.
            text.transform.localScale = new Vector3(scale, scale, 1.0f);
        }
    }
}
