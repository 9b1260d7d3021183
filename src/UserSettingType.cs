using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The type of a value kept by UserSettings: converts raw values to it and loads and saves them in
/// PlayerPrefs under the key UserSettings builds. Two instances of the same type are equal.
/// </summary>
public abstract class UserSettingType
{
	/// <summary>
	/// Returns the value as this type; throws an ArgumentException when it can't be converted.
	/// </summary>
	public abstract object ConvertToType(object value);

	/// <summary>
	/// Returns the stored value, or null when nothing is stored under the key.
	/// </summary>
	public abstract object Load(string key);

	/// <summary>
	/// Stores the value converted to this type and returns the converted value.
	/// </summary>
	public abstract object Save(string key, object value);

	public override bool Equals(object obj)
	{
		return obj != null && obj.GetType() == GetType();
	}

	public override int GetHashCode()
	{
		return GetType().GetHashCode();
	}

	public override string ToString()
	{
		return GetType().Name;
	}

	/// <summary>
	/// An on/off setting, stored as the int 1 or 0.
	/// </summary>
	public class Toggle : UserSettingType
	{
		public override object ConvertToType(object value)
		{
			if (value == null)
			{
				throw new ArgumentException("Null is not a Toggle value!");
			}
			try
			{
				return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new ArgumentException("'" + value + "' is not a Toggle value!", e);
			}
		}

		public override object Load(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			return PlayerPrefs.GetInt(key) != 0;
		}

		public override object Save(string key, object value)
		{
			bool converted = (bool)ConvertToType(value);
			PlayerPrefs.SetInt(key, converted ? 1 : 0);
			return converted;
		}
	}

	/// <summary>
	/// A float setting from 0 to 1 (a volume slider); values outside are clamped.
	/// </summary>
	public class Slider01 : UserSettingType
	{
		public override object ConvertToType(object value)
		{
			if (value == null)
			{
				throw new ArgumentException("Null is not a Slider01 value!");
			}
			float converted;
			try
			{
				converted = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new ArgumentException("'" + value + "' is not a Slider01 value!", e);
			}
			if (float.IsNaN(converted))
			{
				throw new ArgumentException("NaN is not a Slider01 value!");
			}
			return Mathf.Clamp01(converted);
		}

		public override object Load(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			return Mathf.Clamp01(PlayerPrefs.GetFloat(key));
		}

		public override object Save(string key, object value)
		{
			float converted = (float)ConvertToType(value);
			PlayerPrefs.SetFloat(key, converted);
			return converted;
		}
	}
}
