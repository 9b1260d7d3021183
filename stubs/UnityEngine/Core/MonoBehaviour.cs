// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }

		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Engine.CancelInvokes(this, null); }

		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

		public bool IsInvoking() { return Engine.invokes.Any(i => i.owner == this); }

		public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == this && i.methodName == methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeTime;
		internal bool done;
		internal int stepFrame = -1, endFrame = -1;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		/// <summary>
		/// In Unity, setting this to false holds a scene load at progress 0.9 until it is set back
		/// to true; in this stub Host.Step finishes each pending load at its next frame without
		/// reading this property, and it also ignores priority, running loads in the order they
		/// were requested.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}
