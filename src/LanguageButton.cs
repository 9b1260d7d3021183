/*
 * Picks the game's language from a saved preference or the system language and pushes it to
 * LocalizationManager. It cycles through m_languages on Click and shows the matching flag texture.
 * The choice is stored in PlayerPrefs under "Language". The same component also returns to the
 * title panel a few frames after a game-over credits sequence.
 */
using FenvaVel.Unity;
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    public Material flagMat;
    public Texture2D englishTexture;
    public Texture2D frenchTexture;
    public Texture2D russianTexture;
    public Texture2D germanTexture;
    public Texture2D spanishTexture;
    public Texture2D chineseTexture;
    private int m_updatesCount=0;

    /// <summary>
    /// Only one language is listed, so every lookup and cycle below resolves to ChineseSimplified.
    /// </summary>
    public static LocalizationManager.AlphieSystemLanguage[] m_languages = new LocalizationManager.AlphieSystemLanguage[1] { LocalizationManager.AlphieSystemLanguage.ChineseSimplified };

    LocalizationManager.AlphieSystemLanguage m_currentLanguage;

    void Awake()
    {
        Debug.Log(string.Format("Application.systemLanguage:{0}", Application.systemLanguage));
        // With no saved key and no match to the system language, m_currentLanguage keeps its enum
        // default. That default value is then saved below.
        if (!PlayerPrefs.HasKey("Language"))
        {
            SystemLanguage systemLanguage = Application.systemLanguage;
            foreach (LocalizationManager.AlphieSystemLanguage key in m_languages)
            {
                if (systemLanguage.ToString() == key.ToString())
                {
                    m_currentLanguage = key;
                }
            }
        }
        else
        {
            m_currentLanguage = GetLanguage();
        }

        PlayerPrefs.SetString("Language", m_currentLanguage.ToString());
        Debug.Log("LanguageButton.Awake - language set to " + m_currentLanguage);
        SetFlag();
    }

    void Start()
    {
        LocalizationManager.Instance.CurrentLanguage = m_currentLanguage;
    }

    /// <summary>
    /// Resolves in order: the saved string, then the system language, then a hard-coded
    /// ChineseSimplified fallback.
    /// </summary>
    public static LocalizationManager.AlphieSystemLanguage GetLanguage()
    {
        string savedLanguage = PlayerPrefs.GetString("Language");
        foreach (LocalizationManager.AlphieSystemLanguage key in m_languages)
        {
            if (savedLanguage == key.ToString())
                return key;
        }
        foreach (LocalizationManager.AlphieSystemLanguage key in m_languages)
        {
            if (Application.systemLanguage.ToString() == key.ToString())
                return key;
        }
        Debug.Log("JC!");
        return LocalizationManager.AlphieSystemLanguage.ChineseSimplified;
    }

    void Update()
    {
		// The counter reaches 3 on the third frame with the flag set. The flag is then cleared and
		// the title panel is brought in.
		if (MetaGame.InCreditsBecauseGameIsOver)
		{
			m_updatesCount++;
			if (m_updatesCount > 2)
			{
				m_updatesCount = 0;
				MetaGame.InCreditsBecauseGameIsOver = false;
				GameObject.Find("ScreenMan").GetComponent<UIPanelManager>().BringInImmediate("Panel Title");
			}
		}
    }

    void Click()
    {
        int currentLanguageIndex = 0 ;
        bool found = false;
        foreach (LocalizationManager.AlphieSystemLanguage key in LanguageButton.m_languages)
        {
            if (m_currentLanguage == key)
            {
                found = true;
                break;
            }
            currentLanguageIndex++;
        }
        if (found == false)
        {
            return;
        }

        // Advances to the next language and wraps to 0. With one entry, index 0 becomes 1 and
        // wraps back to 0, so the language does not change.
        int targetLanguageIndex = currentLanguageIndex + 1;
        if (targetLanguageIndex >= m_languages.Length)
        {
            targetLanguageIndex = 0;
        }
        m_currentLanguage = m_languages[targetLanguageIndex];
        PlayerPrefs.SetString("Language", m_currentLanguage.ToString());
        PlayerPrefs.Save();
        LocalizationManager.Instance.CurrentLanguage = m_currentLanguage;
        Debug.Log("change to " + m_currentLanguage);
        SetFlag();
    }

    void SetFlag()
    {
        // Only ChineseSimplified has a case. Any other language leaves the flag texture as it was.
        switch (m_currentLanguage)
        {
            case LocalizationManager.AlphieSystemLanguage.ChineseSimplified:
                flagMat.mainTexture = this.chineseTexture;
                break;
        }
    }
}
