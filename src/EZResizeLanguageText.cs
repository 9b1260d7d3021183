using UnityEngine;

/// <summary>
/// Refits its SpriteText to the current (localized) text: a line longer than MaxLineLength
/// characters draws the text smaller, in proportion, so the longest line takes the same width.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class EZResizeLanguageText : MonoBehaviour
{
	/// <summary>
	/// Character size for text that fits.
	/// </summary>
	public float CharacterSize = 1f;

	/// <summary>
	/// Characters of the longest line that fit at CharacterSize.
	/// </summary>
	public int MaxLineLength = 24;

	/// <summary>
	/// Public so a caller that changes the text can refit it again.
	/// </summary>
	public void Start()
	{
		SpriteText spriteText = GetComponent<SpriteText>();
		if (spriteText == null)
		{
			return;
		}

		int longestLine = 0;
		foreach (string line in (spriteText.Text ?? string.Empty).Split('\n'))
		{
			longestLine = Mathf.Max(longestLine, line.Length);
		}

		float size = CharacterSize;
		if (longestLine > MaxLineLength && MaxLineLength > 0)
		{
			size *= (float)MaxLineLength / longestLine;
		}
		spriteText.SetCharacterSize(size);
	}
}
