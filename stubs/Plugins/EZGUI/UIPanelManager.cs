// Stand-in for EZ GUI's UIPanelManager: shows one of the UIPanels beneath it at a time. Bringing a panel in
// activates it and takes the others out; transitions are not drawn, so BringIn is as immediate as
// BringInImmediate.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	/// <summary>
	/// The panel shown at start, unless another was brought in before; the others are taken out when the
	/// manager starts.
	/// </summary>
	public UIPanel initialPanel;

	private UIPanel m_current;

	private void Start()
	{
		if (initialPanel != null && m_current == null)
			BringInImmediate(initialPanel);
	}

	/// <summary>
	/// The panel brought in last while it is still shown, else the first shown panel beneath the manager.
	/// </summary>
	public UIPanel CurrentPanel
	{
		get
		{
			if (m_current != null && m_current.gameObject.activeSelf)
				return m_current;
			foreach (UIPanel panel in Panels())
			{
				if (panel.gameObject.activeSelf)
					return panel;
			}
			return null;
		}
	}

	public void BringIn(string panelName)
	{
		BringInImmediate(panelName);
	}

	public void BringIn(UIPanel panel)
	{
		BringInImmediate(panel);
	}

	public void BringInImmediate(string panelName)
	{
		foreach (UIPanel panel in Panels())
		{
			if (panel.name == panelName)
			{
				BringInImmediate(panel);
				return;
			}
		}
		Debug.LogWarning("UIPanelManager '" + name + "' has no panel named '" + panelName + "'");
	}

	public void BringInImmediate(UIPanel panel)
	{
		foreach (UIPanel other in Panels())
		{
			if (other != panel && other.gameObject.activeSelf)
				other.gameObject.SetActive(false);
		}
		panel.gameObject.SetActive(true);
		m_current = panel;
	}

	/// <summary>
	/// Takes the current panel out, leaving none shown.
	/// </summary>
	public void Dismiss()
	{
		UIPanel current = CurrentPanel;
		if (current != null)
			current.gameObject.SetActive(false);
		m_current = null;
	}

	/// <summary>
	/// The panels anywhere beneath the manager, shown or not.
	/// </summary>
	private List<UIPanel> Panels()
	{
		List<UIPanel> panels = new List<UIPanel>();
		CollectPanels(transform, panels);
		return panels;
	}

	private static void CollectPanels(Transform parent, List<UIPanel> panels)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			UIPanel panel = child.GetComponent<UIPanel>();
			if (panel != null)
				panels.Add(panel);
			CollectPanels(child, panels);
		}
	}
}
