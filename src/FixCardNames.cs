using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using FenvaVel;
using FenvaVel.Extentions;
using FenvaVel.Unity;

/// <summary>
/// Insert a newline after the hyphen in card names for the listed languages
/// </summary>
[AddComponentMenu("UI/Fix Card Names")]
[RequireComponent(typeof(SpriteText))]
public class FixCardNames : MonoBehaviour
{
    /// <summary>
    /// Instance for a language and name
    /// </summary>
    [Serializable]
    public class FixLanguageName
    {
        /// <summary>
        /// Each Language and NameId pair may appear only once in FixNames, because SingleOrDefault
        /// throws when more than one entry matches.
        /// </summary>
        public LocalizationManager.AlphieSystemLanguage Language;
        public string NameId;
    }


    /// <summary>
    /// Cached text version on the object
    /// </summary>
    private SpriteText spriteText;

    /// <summary>
    /// The list of languages and names to fix
    /// </summary>
    public List<FixLanguageName> FixNames = new List<FixLanguageName>();


	// Use this for initialization
	private void Awake ()
    {
        // Find the sprite text
        spriteText = GameObjUtil.GetComponent<SpriteText>(this);
	}


    /// <summary>
    /// A name is broken after its first hyphen only when the current language and the label's
    /// LocalizationID match an entry. Text that already holds a newline is skipped, so repeated
    /// calls insert at most once. For example, "Sea-Horse" becomes "Sea-\nHorse".
    /// </summary>
    private void FixName()
    {
        // If I didn't get a label, bail
        if(spriteText == null) return;

        // If the text has no newline in it yet
        if(spriteText.Text.IndexOf('\n') < 0)
        {
            // Make sure we have a manager
            if(LocalizationManager.Instance == null) return;

            // Find all the languages and names to include
            FixLanguageName fln = FixNames.SingleOrDefault(entry => entry.Language == LocalizationManager.Instance.CurrentLanguage && entry.NameId == spriteText.LocalizationID);

            // If valid
            if(fln != null)
            {
                // Get the index of the hyphen
                int hyphenIdx = spriteText.Text.IndexOf('-');

                // If valid
                if(hyphenIdx >= 0 && hyphenIdx < spriteText.Text.Length)
                {
                    // Put a new line character after the hyphen
                    FenvaVel.Debug.Log(Squid.Channel.Gui, "Adding newline to name '" + spriteText.Text + "'.");

                    // Insert the newline character
                    spriteText.Text = spriteText.Text.Insert(hyphenIdx + 1, "\n");
                }
                else
                {
                    // Log error
                    FenvaVel.Debug.Error("Failed to find hyphen in name '"+ spriteText.Text + "'!");
                }
            }
        }
    }
}
