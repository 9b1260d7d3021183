using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/Color")]
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Transform mTrans;
	public Material mMat;
	Light mLight;

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Color color
	{
		get
		{
			// Reading prefers the light over the material; with neither, black is reported.
			if (mLight != null) return mLight.color;
			if (mMat != null) return mMat.color;
			return Color.black;
		}
		set
		{
			if (mMat != null) mMat.color = value;

			if (mLight != null)
			{
				mLight.color = value;
				// The light is switched off once r+g+b is 0.01 or less, so fading to black turns
				// it off.
				mLight.enabled = (value.r + value.g + value.b) > 0.01f;
			}
		}
	}

	void Awake ()
	{
        Renderer ren = renderer;
        if (ren != null) mMat = ren.material;
		mLight = light;
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening process.
	/// </summary>

	static public TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		// Starts from the current colour, so a new tween carries on from wherever the last one
		// left it.
		comp.from = comp.color;
		comp.to = color;
		return comp;
	}
}
