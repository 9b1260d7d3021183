/*
 * Captures one numbered PNG screenshot per frame while Capture is true. When DisableGui is set, it
 * first disables every enabled orthographic camera for the run and re-enables them once Capture
 * turns false; wasCapturing marks where a run starts and ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saves a screenshot in the current folder whenever the capture variable is true
/// </summary>
[AddComponentMenu("Debug/Screen Capture")]
public class DebugScreenCapture : MonoBehaviour
{
	public string Filename;
	public bool DisableGui;
	public bool Capture;
	
	private int num;
	private readonly List<Behaviour> disabledBehaviours = new List<Behaviour>();
	private bool wasCapturing = false;
	
	private void Awake() 
	{
		// With no name set, the folder above the data path is used, e.g. "C:/Games/Project/Assets"
		// splits to give "Project".
		if (string.IsNullOrEmpty(Filename))
		{
			var dp = Application.dataPath.Split("/".ToCharArray());
			Filename = dp[dp.Length - 2];
		}
	}
	
	
	private void Update() 
	{
		if (Capture)
		{
			if (!wasCapturing)
			{
				wasCapturing = true;
				disabledBehaviours.Clear();
				if (DisableGui)
				{
					DisableOrthoCameras();
				}
			}
			// num is never reset, so file names keep counting across runs, e.g. Project0.png,
			// Project1.png.
			Application.CaptureScreenshot(Filename + num++ + ".png");
		}
		else if (wasCapturing)
		{
 			foreach (var b in disabledBehaviours)
 			{
 				b.enabled = true;
 			}
			wasCapturing = false;
		}
	}

	private void DisableOrthoCameras()
	{
		var cameras = from c in FindSceneObjectsOfType(typeof(Camera)).Cast<Camera>()
		              where c.orthographic == true
		              select c;
		foreach (var c in cameras)
		{
			c.enabled = false;
			disabledBehaviours.Add(c);
		}
	}
	
	
	
}
