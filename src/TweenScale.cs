using UnityEngine;

/// <summary>
/// Tween the object's scale.
/// </summary>

[AddComponentMenu("NGUI/Tween/Scale")]
public class TweenScale : UITweener
{
	public bool updateTable = false;
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;

	/// <summary>
	/// Cache the transform.
	/// </summary>

	public Transform cachedTransform
	{
		// Looked up on first use and reused after that.
		get { if (mTrans == null) mTrans = transform; return mTrans; }
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { cachedTransform.localScale = from * (1f - factor) + to * factor; }

	/// <summary>
	/// Start the tweening process.
	/// </summary>

	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		// Begins from the current local scale rather than the stored from value.
		comp.from = comp.scale;
		comp.to = scale;
		return comp;
	}
}
