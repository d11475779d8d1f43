// Replacement for Holoville.HOTween (the Unity tween library is not available on .NET): makes and drives the tweens.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		static readonly List<ABSTweenComponent> s_tweens = new List<ABSTweenComponent>();
		static HOTween s_instance;

		static HOTween()
		{
			Engine.OnReset += () => { s_tweens.Clear(); s_instance = null; };
		}

		#region INIT
		/// <summary>
		/// The second and third arguments are ignored in this stub. In HOTween, the second renames
		/// the instance's GameObject to show how many tweens are running.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverlap)
		{
			if (s_instance) return;
			bool prefabMode = Engine.PrefabMode;
			Engine.PrefabMode = false;
			try
			{
				GameObject go = new GameObject("HOTween");
				s_instance = go.AddComponent<HOTween>();
				if (permanentInstance) DontDestroyOnLoad(go);
			}
			finally { Engine.PrefabMode = prefabMode; }
		}

		void Update()
		{
			if (s_instance != this) return;
			float deltaTime = Time.deltaTime;
			foreach (ABSTweenComponent tween in s_tweens.ToArray())
			{
				try { tween.Update(deltaTime); }
				catch (Exception e)
				{
					Debug.LogException(e);
					tween.Kill();
				}
			}
		}

		internal static void Add(ABSTweenComponent tween)
		{
			if (!s_instance) Init(false, true, false);
			if (!s_tweens.Contains(tween)) s_tweens.Add(tween);
		}
		internal static void Remove(ABSTweenComponent tween) { s_tweens.Remove(tween); }
		#endregion

		#region TWEEN
		public static Tweener To(object target, float duration, TweenParms parms) { return Make(target, duration, parms, false); }

		public static Tweener From(object target, float duration, TweenParms parms) { return Make(target, duration, parms, true); }
		public static Tweener From(object target, float duration, string propName, object fromValue)
		{
			return Make(target, duration, new TweenParms().Prop(propName, fromValue), true);
		}

		static Tweener Make(object target, float duration, TweenParms parms, bool isFrom)
		{
			if (!s_instance) Init(false, true, false);
			if (target == null || (target is UnityEngine.Object o && !o))
			{
				Debug.LogWarning("HOTween: can't tween a null target");
				return null;
			}
			Tweener tweener = new Tweener(target, duration, parms, isFrom);
			Add(tweener);
			return tweener;
		}
		#endregion

		#region CONTROL
		public static int Kill(object target) { return ForEach(t => IsOf(t, target), t => t.Kill()); }
		public static int Kill(string id) { return ForEach(t => t.m_id == id, t => t.Kill()); }

		public static int Complete() { return ForEach(t => true, t => t.Complete()); }
		public static int Complete(object target) { return ForEach(t => IsOf(t, target), t => t.Complete()); }
		public static int Complete(string id) { return ForEach(t => t.m_id == id, t => t.Complete()); }

		public static int Pause(object target) { return ForEach(t => IsOf(t, target), t => t.Pause()); }

		// True while a tween of the target is running: not paused, not complete.
		public static bool IsTweening(object target)
		{
			foreach (ABSTweenComponent t in s_tweens)
				if (IsOf(t, target) && t is Tweener tw && tw.IsRunning) return true;
			return false;
		}

		/// <summary>
		/// includeNestedTweens is ignored in this stub, which has no Sequences. In HOTween, it also
		/// searches the tweens nested inside Sequences.
		/// </summary>
		public static List<IHOTweenComponent> GetTweensById(string id, bool includeNestedTweens)
		{
			return s_tweens.FindAll(t => t.m_id == id).ConvertAll(t => (IHOTweenComponent)t);
		}
		public static List<IHOTweenComponent> GetTweensByIntId(int intId, bool includeNestedTweens)
		{
			return s_tweens.FindAll(t => t.m_intId == intId).ConvertAll(t => (IHOTweenComponent)t);
		}

		static bool IsOf(ABSTweenComponent tween, object target)
		{
			return tween is Tweener t && ReferenceEquals(t.target, target);
		}

		static int ForEach(Predicate<ABSTweenComponent> match, Action<ABSTweenComponent> action)
		{
			List<ABSTweenComponent> found = s_tweens.FindAll(match);
			foreach (ABSTweenComponent t in found) action(t);
			return found.Count;
		}
		#endregion
	}
}
