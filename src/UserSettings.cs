using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using FenvaVel.Unity;
using FenvaVel;
using Debug = FenvaVel.Debug;

/// <summary>
/// Holds one typed value per (category, setting) pair plus its listeners. Values are loaded and
/// saved through UserSettingType under the key built by SettingLabel.PlayerPrefs.
/// </summary>
public class UserSettings : MonoBehaviour
{
	private Dictionary<string, SettingsCategory> categories = new Dictionary<string, SettingsCategory>();
	
	/// <summary>
	/// Pass in a listener that will be called back any time the actual value changes (internal to UserSetting).
	/// Listener will be called immediately.
	/// </summary>
	/// <param name="categoryName"></param>
	/// <param name="settingName"></param>
	/// <param name="type"></param>
	/// <param name="listener"></param>
	public void Listen(string categoryName, string settingName, UserSettingType type, object defaultValue, SettingChangedListener listener)
	{
		SettingLabel label = new SettingLabel(categoryName, settingName);
		Debug.Log(Channel.Settings, string.Format("UserSettings.Listen -> Adding listener for {0} {1} with default value {2}: {3}.{4}.",
		                                          type, label, type.ConvertToType(defaultValue), listener.Target, listener.Method.Name));
		
		// Only Listen creates categories and settings. Get, Set, Preview and EndPreview just warn
		// on unknown names, so a setting exists only after a Listen for it.
		if (!categories.ContainsKey(categoryName))
		{
			categories[categoryName] = new SettingsCategory();
		}
		SettingsCategory category = categories[categoryName];
		
		// A type mismatch logs an error and the listener is not added.
		if (category.ContainsKey(settingName))
		{
			if (!(category[settingName].type.Equals(type)))
			{
				Debug.Error("Failed to add listener " + listener.Target.ToString() + "." + listener.Method.Name +
				                    "; type " + type.ToString() + " differs from existing type " + category[settingName].type);
				return;
			}
		}
		else
		{
			// load it from playerprefs if it exists (this will run only once per app execution -- the first time this setting is listened for)
			object valueFromPlayerPrefs = type.Load(label.PlayerPrefs);
			// Null from Load means nothing is stored yet, and the default branch below fills the
			// entry.
			if (valueFromPlayerPrefs != null)
			{
				category[settingName] = new Setting(type, valueFromPlayerPrefs);
			}
		}
		
		// immediately broadcast initial value using a default if it doesn't exist yet
		string message = "loaded";
		if (!category.ContainsKey(settingName))
		{
			// The default lives in memory only. Nothing is written to PlayerPrefs until Set is
			// called.
			category[settingName] = new Setting(type, type.ConvertToType(defaultValue));
			message = "default";
		}
		Debug.Log(Channel.Settings, string.Format("UserSettings.Listen -> Passing {0} value {1} for {2} [{3}, {4}] to listener: {5}.{6}.",
												   message, category[settingName].value, type, categoryName, settingName, listener.Target, listener.Method.Name));
		// The new listener gets the current value before it joins the delegate, so this call
		// reaches it exactly once.
		BroadcastValue(listener, label, category[settingName].value);
		// Multicast append: adding the same listener twice makes it fire twice per broadcast.
		category[settingName].listeners += listener;
		
	}

	public object Get(string categoryName, string settingName)
	{
		Debug.Log(Channel.Settings, "UserSettings.Get -> Getting value for " + new SettingLabel(categoryName, settingName).ToString());
		object value = null;
		Setting setting = GetSetting(categoryName, settingName);
		if (setting != null)
		{
			value = setting.value;
		}
		return value;
	}
	
	/// <summary>
	/// Sets the value of a setting, saving it to PlayerPrefs and broadcasting it to all listeners.
	/// </summary>
	/// <param name="categoryName"></param>
	/// <param name="settingName"></param>
	/// <param name="value"></param>
	public void Set(string categoryName, string settingName, object value)
	{
		SettingLabel label = new SettingLabel(categoryName, settingName);
		Debug.Log(Channel.Settings, "UserSettings.Set -> Setting value for " + label + ": " + value);
		try
		{
			Setting setting = GetSetting(categoryName, settingName);
			if (setting != null)
			{
				// Save returns the value converted to the setting's type. That converted value,
				// not the raw argument, is stored and broadcast.
				object savedValue = setting.type.Save(label.PlayerPrefs, value);
				setting.value = savedValue;
				BroadcastValue(setting.listeners, label, setting.value); // save value converted to type
			}
		}
		catch (System.ArgumentException e)
		{
			Debug.Error("Invalid value type for [" + categoryName + ", " + settingName + "]: failed to convert!\n\t" + e.Message);
		}
	}
	
	/// <summary>
	/// Sets the value of a setting temporarily, broadcasting it to all listeners.
	/// Doesn't save it to PlayerPrefs!
	/// </summary>
	/// <param name="categoryName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="settingName">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="value">
	/// A <see cref="System.Object"/>
	/// </param>
	public void Preview(string categoryName, string settingName, object value)
	{
		SettingLabel label = new SettingLabel(categoryName, settingName);
		Debug.Log(Channel.Settings, "UserSettings.Preview -> Previewing value for " + label + ": " + value);
		Setting setting = GetSetting(categoryName, settingName);
		if (setting != null)
		{
			// The raw value is broadcast unconverted and setting.value is left alone, so
			// EndPreview can restore the stored value.
			BroadcastValue(setting.listeners, label, value);
		}
	}
	
	public void EndPreview(string categoryName, string settingName)
	{
		SettingLabel label = new SettingLabel(categoryName, settingName);
		Debug.Log(Channel.Settings, "UserSettings.Set -> Ending Preview for " + label);
		Setting setting = GetSetting(categoryName, settingName);
		if (setting != null)
		{
			// Rebroadcasts the stored value, undoing any earlier Preview.
			BroadcastValue(setting.listeners, label, setting.value);
		}
	}
	
	/// <summary>
	/// Also receives a whole multicast delegate. An exception stops the remaining listeners in that
	/// chain and is logged, not rethrown.
	/// </summary>
	private void BroadcastValue(SettingChangedListener listener, SettingLabel label, object value)
	{
		try
		{
			listener(label, value);
		}
		catch (System.Exception e)
		{
			Debug.Error("UserSetting.BroadcastValue -> Exception thrown in listener for " + label + " with value " + value + "\n\tListener: " + listener + "\n\tException: " + e);
		}
	}
	
	private Setting GetSetting(string categoryName, string settingName)
	{
		Setting setting = null;
		if (categories.ContainsKey(categoryName)) {
			SettingsCategory category = categories[categoryName];
			if (category.ContainsKey(settingName))
			{
				setting = category[settingName];
			}
			else
			{
				
				// Frame 1 is GetSetting's caller, so the warning names Get, Set, Preview or
				// EndPreview.
				StackTrace trace = new StackTrace();
				MethodBase method = trace.GetFrame(1).GetMethod();
				Debug.Warning(method.DeclaringType + "." + method.Name + " -> Invalid setting " + new SettingLabel(categoryName, settingName).ToString() + "!");
			}
		}
		else {
			StackTrace trace = new StackTrace();
			MethodBase method = trace.GetFrame(1).GetMethod();
			Debug.Warning(method.DeclaringType + "." + method.Name + " -> Invalid category " + new SettingLabel(categoryName, settingName).ToString() + "!");
		}
		return setting;
	}
	
	// subclasses and delegates
	public delegate void SettingChangedListener(SettingLabel settingLabel, object value);
	public class SettingsCategory : Dictionary<string, Setting> {} // key is the setting's name
	public class Setting
	{
		public UserSettingType type;
		public object value;
		/// <summary>
		/// An empty delegate to start with lets BroadcastValue invoke listeners without a null
		/// check before any subscriber exists.
		/// </summary>
		public SettingChangedListener listeners = delegate (SettingLabel a, object b) { return; }; // anonymous function (lambda), to avoid having to check if it's null before invoking
															    								   
		public Setting(UserSettingType type, object value)
		{
			this.type = type;
			this.value = value;
		}
	}
	public class SettingLabel
	{
		string categoryName;
		string settingName;
		
		public SettingLabel(string categoryName, string settingName)
		{
			this.categoryName = categoryName;
			this.settingName = settingName;
		}
		
		public string Category
		{
			get
			{
				return categoryName;
			}
		}
		
		public string Setting
		{
			get
			{
				return settingName;
			}
		}
		
		public string PlayerPrefs
		{
			get
			{
				// Example: category "Audio" and setting "Volume" give the key "Audio :: Volume".
				return categoryName + " :: " + settingName;
			}
		}
		
		public override string ToString() {
			return "[" + categoryName + ", " + settingName + "]";
		}
	}
}
