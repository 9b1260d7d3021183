// Stand-in for EZ GUI's UIButton: a button that, when tapped while enabled and not disabled, plays its click
// sound and calls methodToInvoke on scriptWithMethodToInvoke. A tap reaches it through OnInput (the host's
// "click" command sends one), or from UIManager when a finger taps its collider.
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public AudioSource soundOnClick;

	[SerializeField] private string m_text = string.Empty;
	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private CONTROL_STATE m_controlState = CONTROL_STATE.NORMAL;

	/// <summary>
	/// The button's label.
	/// </summary>
	public string Text
	{
		get { return m_text; }
		set { m_text = value; }
	}

	public Color Color
	{
		get { return m_color; }
	}

	public CONTROL_STATE controlState
	{
		get { return m_controlState; }
	}

	private void OnEnable()
	{
		UIManager.Register(this);
	}

	private void Update()
	{
		UIManager.Dispatch();
	}

	public void SetColor(Color color)
	{
		m_color = color;
	}

	/// <summary>
	/// A DISABLED button ignores taps until it is set back to NORMAL.
	/// </summary>
	public void SetControlState(CONTROL_STATE state)
	{
		m_controlState = state;
	}

	/// <summary>
	/// A pointer acted on the button. The method is called at once, by name, with no arguments, whatever its
	/// access; it is looked up on the script's class and the classes it derives from.
	/// </summary>
	public void OnInput(ref POINTER_INFO ptr)
	{
		if (!enabled || !gameObject.activeInHierarchy || m_controlState == CONTROL_STATE.DISABLED)
			return;
		if (ptr.evt != whenToInvoke)
			return;

		if (soundOnClick != null)
			soundOnClick.Play();

		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;

		MethodInfo method = null;
		for (System.Type type = scriptWithMethodToInvoke.GetType(); type != null && method == null; type = type.BaseType)
		{
			method = type.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		}
		if (method == null)
		{
			Debug.LogError("UIButton '" + name + "': " + scriptWithMethodToInvoke.GetType().Name + " has no method '" + methodToInvoke + "' to invoke");
			return;
		}

		try
		{
			method.Invoke(scriptWithMethodToInvoke, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}
}
