// Stand-in for UnityEngine.MonoBehaviour (Unity is not available on .NET): coroutines, the Invoke family and print.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public static void print(object message) { Debug.Log(message); }

		#region COROUTINES
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo[] methods = Messages.Find(GetType(), methodName);
			if (methods.Length == 0) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			System.Reflection.MethodInfo m = methods[0];
			object routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Coroutines.Start(this, (IEnumerator)routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }
		#endregion

		#region INVOKE
		/// <summary>
		/// Unity also offers InvokeRepeating, which this stub lacks; only a single delayed call by
		/// name is scheduled here.
		/// </summary>
		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
		public void CancelInvoke() { Invokes.CancelAll(this, null); }
		public void CancelInvoke(string methodName) { Invokes.CancelAll(this, methodName); }
		public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
		#endregion
	}
}
