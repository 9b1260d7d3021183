/*
 * Fades this renderer's material from transparent toward FadeColor, with alpha rising by one every
 * FadeTime seconds. For example, a FadeTime of 2 reaches alpha 1 after two seconds.
 */
using UnityEngine;

public class FadeInAlpha : MonoBehaviour
{
	public float FadeTime;
	public Color FadeColor;

	private float m_alpha = 0f;

	void Start()
	{
		m_alpha = 0f;
		renderer.material.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, m_alpha);
	}

	void Update()
	{
		m_alpha += Time.deltaTime / FadeTime;
		renderer.material.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, m_alpha);
	}
}
