#pragma warning disable 1591

using UnityEngine;
using System;
using System.ComponentModel;

///<summary>
///Enum that defines each valid display ad size.
///</summary>
public enum TapjoyDisplayAdSize
{
	/// <summary>
	/// The Description text holds the pixel size as width x height, for code that reads the
	/// attribute.
	/// </summary>
	[Description("320x50")]
	SIZE_320X50,
	[Description("640x100")]
	SIZE_640X100,
	[Description("768x90")]
	SIZE_768X90
}

///<summary>
///Enum that defines each ViewType used when calling Tapjoy SDK methods.
///</summary>
public enum TapjoyViewType
{
	/// <summary>
	/// Order sets the underlying values, so new view types go at the end.
	/// </summary>
	OFFERWALL,
	FULL_SCREEN_AD,
	DAILY_REWARD_AD,
	VIDEO_AD
};

#pragma warning restore 1591
