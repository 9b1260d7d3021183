/*
 * Keeps the game's sound-effect and music volumes in step with two pause-panel sliders and a
 * UserSettings store. Awake finds the panel and the UserSettings component and publishes itself as
 * the static instance. Start then hooks both sliders' change events and registers listeners for
 * four "Audio" settings. Slider moves are written into UserSettings and into PlayerPrefs, while
 * UserSettings callbacks update the private volume and mute fields and push volumes back onto the
 * sliders. Other code reads the effective volumes through the accessors or through CategoryVolume.
 */
using System;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;

using Debug = FenvaVel.Debug;

[AddComponentMenu("Squid Audio/Audio Settings")]
#pragma warning disable 618
public class AudioSettings : MonoBehaviour {
	
	#region Fields

	// settings
	private float m_masterVolume = 1.0f;
	private float m_sfxVolume = 1.0f;
	private float m_musicVolume = 1.0f;

	// mute flags
	private bool m_mute = false;
	private bool music_mute = false;
	private bool sfx_mute = false;

	// first slider event loads stored value
	private bool setSfxFlag = false;
	private bool setmusicFlag = false;

	public static AudioSettings instance;

	// accessors
	public float SfxVolume { get { return sfx_mute ? 0f : m_sfxVolume * m_masterVolume; } }
	public float MusicVolume { get { return music_mute ? 0f : m_musicVolume * m_masterVolume; } }

	// settings
	public UserSettings userSettings;

	// ui settings
	public string SettingsPanelName = "Panel Pause";
	public string SfxSliderName = "FX Slider";
	public string MusicSliderName = "Music Slider";

	// ui objects
	UISlider sfxSlider, musicSlider;
	GameObject settingsPanel;

	#endregion Fields

	/// <summary>
	/// Any category other than Sfx or Music logs an error and yields 0.
	/// </summary>
	public float CategoryVolume( Squid.Audio.Category category ) {
		float volume = 0f;
		switch (category) {
		case Squid.Audio.Category.Sfx: volume = SfxVolume; break;
		case Squid.Audio.Category.Music: volume = MusicVolume; break;
		default: Debug.Error( () => "Unhandled category '"+category+"'!" ); break;
		}
		return volume;
	}

	#region Startup / Shutdown

	void Awake() {
		UnityEngine.Debug.Log("-----------"+PlayerPrefs.GetFloat("sfxSlider"));
		UnityEngine.Debug.Log("-----------"+PlayerPrefs.GetFloat("musicSlider"));
		
		settingsPanel = GameObject.Find(SettingsPanelName);

		userSettings = GameObjUtil.GetComponent<UserSettings>( ".Guts" );
		
		instance = this;
	}

	/// <summary>
	/// The listeners are registered after the slider lookup, so the sliders are already set when
	/// UserSettingChanged writes volumes back to them.
	/// </summary>
	void Start() {
		setSfxFlag = true;
		setmusicFlag = true;
		
		Debug.Assert( settingsPanel != null, "Unable to find '"+SettingsPanelName+"'!" );
		
	if (settingsPanel != null) {
		Transform sfxSliderXform = settingsPanel.transform.FindChild(SfxSliderName);
		if (sfxSliderXform != null) {
			 sfxSlider = GameObjUtil.GetComponent<UISlider>( sfxSliderXform );
			if(sfxSlider != null)
			 {
				 sfxSlider.AddValueChangedDelegate(new EZValueChangedDelegate(this.OnUIChanged));
				 UnityEngine.Debug.Log("sfxSlider ----------------------- sfxSlider-----------");
				 UnityEngine.Debug.Log("-----------"+PlayerPrefs.GetFloat("sfxSlider"));
			 }
		 }
		 Transform musicSliderXform = settingsPanel.transform.Find(MusicSliderName);
		 if (musicSliderXform != null) {
			  musicSlider = GameObjUtil.GetComponent<UISlider>( musicSliderXform );
			 if(musicSlider != null)
			 {
				 musicSlider.AddValueChangedDelegate(new EZValueChangedDelegate(this.OnUIChanged));
				   UnityEngine.Debug.Log("musicSlider ----------------------- musicSlider-----------");
				  UnityEngine.Debug.Log("-----------"+PlayerPrefs.GetFloat("musicSlider"));
			 }
	}// if
		 
	}// if

		// Defaults are false for mute and 1 for each volume; every change on these keys arrives in
		// UserSettingChanged.
		if (userSettings != null) {
			userSettings.Listen( "Audio", "Mute", new UserSettingType.Toggle(), false, UserSettingChanged );
			userSettings.Listen( "Audio", "Master Volume", new UserSettingType.Slider01(), 1f, UserSettingChanged );
			userSettings.Listen( "Audio", "Sfx Volume", new UserSettingType.Slider01(), 1f, UserSettingChanged );
			userSettings.Listen( "Audio", "Music Volume", new UserSettingType.Slider01(), 1f, UserSettingChanged );
		}
	}

	#endregion Startup / Shutdown

	#region UserSettings Callbacks

	/// <summary>
	/// Routes a slider change into UserSettings and saves the slider's current value in PlayerPrefs
	/// under "sfxSlider" or "musicSlider".
	/// </summary>
	void OnUIChanged( IUIObject obj ) {
		if (obj == sfxSlider) {
			// On the first event after Start the stored PlayerPrefs value is used, defaulting to 1
			// when none is saved; later events use the slider's value.
			if(!setSfxFlag)
				userSettings.Set( "Audio", "Sfx Volume", sfxSlider.Value );
			else
			{
				setSfxFlag = false;
				userSettings.Set( "Audio", "Sfx Volume", PlayerPrefs.GetFloat("sfxSlider", 1f) );
				
			}
				
			PlayerPrefs.SetFloat("sfxSlider",sfxSlider.Value);
		} else if (obj == musicSlider) {

			if(!setmusicFlag)
				userSettings.Set( "Audio", "Music Volume", musicSlider.Value );
			else
			{
				setmusicFlag = false;
				userSettings.Set( "Audio", "Music Volume", PlayerPrefs.GetFloat("musicSlider", 1f) );	
			}
			PlayerPrefs.SetFloat("musicSlider",musicSlider.Value);
		} else {
			Debug.Warning( "Event from unexpected UI object '"+obj+"'!" );
		}
	}

	/// <summary>
	/// The boxed value is cast to bool for "Mute" and to float for the volumes, matching the types
	/// registered in Start.
	/// </summary>
	void UserSettingChanged( UserSettings.SettingLabel label, object value ) {
		Debug.Assert( label.Category.Equals("Audio"), "Unexpected category in UserSettings callback '"+label.Category+"'!" );
		if (label.Category.Equals("Audio") ) {
			if (label.Setting.Equals("Mute")) {
				// One mute setting drives all three flags; the accessors read only sfx_mute and
				// music_mute.
				m_mute = music_mute = sfx_mute = (bool)value;
			} else if (label.Setting.Equals("Master Volume")) {
				m_masterVolume = (float)value;
			} else if (label.Setting.Equals("Sfx Volume")) {
				m_sfxVolume = (float)value;
				// Mirrors the new volume onto the slider so the UI shows changes made outside it.
				if (sfxSlider != null) sfxSlider.Value = m_sfxVolume;
			} else if (label.Setting.Equals("Music Volume")) {
				m_musicVolume = (float)value;
				if (musicSlider != null) musicSlider.Value = m_musicVolume;
			} else {
				Debug.Warning( "Event from unexpected setting '"+label.Setting+"'!" );
			}
		}
	}
	/// <summary>
	/// Zeroes both volumes in UserSettings only; PlayerPrefs keeps the slider values for
	/// startSounds to restore.
	/// </summary>
	public void stopSounds()
	{
		userSettings.Set("Audio", "Sfx Volume", 0f);
		userSettings.Set("Audio", "Music Volume", 0f);
	}
	public void startSounds()
	{
		// Without a default, GetFloat returns 0 when the key was never saved.
		userSettings.Set( "Audio", "Music Volume", PlayerPrefs.GetFloat("musicSlider") );
		userSettings.Set( "Audio", "Sfx Volume", PlayerPrefs.GetFloat("sfxSlider") );
	}
	#endregion UserSettings Callbacks

	#region Live Settings

	/// <summary>
	/// Tests the effective volume, so mute or a master volume of 0 always takes the restore branch:
	/// master 0 gives SfxVolume 0, sets sfx to 1 and returns false. It returns true when it
	/// silenced sound.
	/// </summary>
	public bool ToggleSFX () {
		if (SfxVolume > 0f) {
			userSettings.Set( "Audio", "Sfx Volume", 0f );
			m_sfxVolume = 0f;
			return true;
		} else {
			userSettings.Set( "Audio", "Sfx Volume", 1f );
			m_sfxVolume = 1f;
			return false;
		}
	}
	/// <summary>
	/// Same rule as ToggleSFX, applied to music.
	/// </summary>
	public bool ToggleMusic () {
		if (MusicVolume > 0f) {
			userSettings.Set( "Audio", "Music Volume", 0f );
			m_musicVolume = 0f;
			return true;
		} else {
			userSettings.Set( "Audio", "Music Volume", 1f );
			m_musicVolume = 1f;
			return false;
		}
	}

	#endregion Live Settings
}
