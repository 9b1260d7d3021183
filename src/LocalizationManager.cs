using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's strings in the current language. Lives on an object of the first scene and is
/// kept across scene loads; only the first instance survives, later copies destroy themselves.
/// The strings of a language are the text resource "Localization/&lt;language&gt;", one
/// "id&lt;TAB&gt;text" line per string; a language without its own resource reads the English one.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	/// <summary>
	/// Languages the game has strings for, named as Application.systemLanguage names them.
	/// ChineseSimplified comes first: it is the language chosen when neither a saved nor the
	/// system language is offered.
	/// </summary>
	public enum AlphieSystemLanguage
	{
		ChineseSimplified,
		English,
		French,
		German,
		Spanish,
		Russian
	}

	private const string ResourceFolder = "Localization/";

	public static LocalizationManager Instance;

	private AlphieSystemLanguage currentLanguage;
	private Dictionary<string, string> strings = new Dictionary<string, string>();

	/// <summary>
	/// Setting the language re-reads the strings.
	/// </summary>
	public AlphieSystemLanguage CurrentLanguage
	{
		get
		{
			return currentLanguage;
		}
		set
		{
			currentLanguage = value;
			LoadStrings();
		}
	}

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		// EZ GUI labels show the string of their LocalizationID from this table.
		SpriteText.Localize = GetString;

		// Starts in the saved language; LanguageButton sets it again when the title starts.
		CurrentLanguage = LanguageButton.GetLanguage();
	}

	/// <summary>
	/// The string with this id in the current language; an id without a string reads back as the id.
	/// </summary>
	public string GetString(string id)
	{
		string text;
		if (id != null && strings.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	private void LoadStrings()
	{
		strings.Clear();
		TextAsset file = Resources.Load(ResourceFolder + currentLanguage, typeof(TextAsset)) as TextAsset;
		if (file == null)
		{
			file = Resources.Load(ResourceFolder + AlphieSystemLanguage.English, typeof(TextAsset)) as TextAsset;
		}
		if (file == null)
		{
			Debug.LogWarning("LocalizationManager: no strings for " + currentLanguage + "!");
			return;
		}

		foreach (string line in file.text.Split('\n'))
		{
			int tab = line.IndexOf('\t');
			if (tab > 0)
			{
				strings[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r');
			}
		}
	}
}
