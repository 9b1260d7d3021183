// Stand-in for EZ GUI's SpriteText: a text label. It keeps its text, localization key, colour, character size
// and anchor; nothing is drawn. Its font is taken as monospaced, each character as wide as the character size.
// A label given a localization key shows the string for it from the game's table (see Localize).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	/// <summary>
	/// Which point of the text sits at the object's position.
	/// </summary>
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	[SerializeField] private string m_text = string.Empty;
	[SerializeField] private string m_localizationID = string.Empty;
	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private float m_characterSize = 1f;
	[SerializeField] private Anchor_Pos m_anchor = Anchor_Pos.Upper_Left;

	public string Text
	{
		get { return m_text; }
		set { m_text = value; }
	}

	/// <summary>
	/// Looks up a key in the game's string table; set by the game when it loads its strings. Until then a
	/// label only keeps its key.
	/// </summary>
	public static System.Func<string, string> Localize;

	/// <summary>
	/// The key of the label's text in the game's string table: setting it shows that key's string.
	/// </summary>
	public string LocalizationID
	{
		get { return m_localizationID; }
		set
		{
			m_localizationID = value;
			if (Localize != null && !string.IsNullOrEmpty(value))
				m_text = Localize(value);
		}
	}

	public Color Color
	{
		get { return m_color; }
	}

	public float CharacterSize
	{
		get { return m_characterSize; }
	}

	public Anchor_Pos Anchor
	{
		get { return m_anchor; }
	}

	public void SetColor(Color color)
	{
		m_color = color;
	}

	public void SetCharacterSize(float size)
	{
		m_characterSize = size;
	}

	public void SetAnchor(Anchor_Pos anchor)
	{
		m_anchor = anchor;
	}

	/// <summary>
	/// Width of the given text at the current character size: its longest line, one character size per
	/// character.
	/// </summary>
	public float GetWidth(string text)
	{
		if (string.IsNullOrEmpty(text))
			return 0f;
		int longest = 0;
		foreach (string line in text.Split('\n'))
		{
			if (line.Length > longest)
				longest = line.Length;
		}
		return longest * m_characterSize;
	}
}
