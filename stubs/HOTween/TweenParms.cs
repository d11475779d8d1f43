// Replacement for Holoville.HOTween's TweenParms and PlugSetColor (the Unity tween library is not available on .NET).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum LoopType { Restart, Yoyo, Incremental }

	public enum TweenType { To, From }

	// Tweens a Material colour by its shader property name instead of the property given to Prop.
	public class PlugSetColor
	{
		/// <summary>
		/// HOTween's PlugSetColor is a tween plugin that applies the colour itself through
		/// Material.SetColor. This class only holds the end colour and the property name, which is
		/// "_Color" unless Property changes it.
		/// </summary>
		internal readonly Color m_endValue;
		internal string m_propertyName = "_Color";

		public PlugSetColor(Color endValue) { m_endValue = endValue; }

		public PlugSetColor Property(string colorName) { m_propertyName = colorName; return this; }
	}

	public class TweenParms
	{
		internal class PropSpec
		{
			public string name;
			public object endValue;
			public bool isRelative;
		}

		internal readonly List<PropSpec> m_props = new List<PropSpec>();
		internal EaseType m_easeType = EaseType.EaseOutQuad;
		internal AnimationCurve m_easeCurve;
		internal int m_loops = 1;
		internal LoopType m_loopType = LoopType.Restart;
		internal float m_delay;
		internal string m_id = "";
		internal int m_intId = -1;
		internal TweenDelegate.TweenCallback m_onStart, m_onUpdate, m_onStepComplete, m_onComplete;

		public TweenParms Prop(string propName, object endValOrPlugin) { return Prop(propName, endValOrPlugin, false); }
		public TweenParms Prop(string propName, object endValOrPlugin, bool isRelative)
		{
			m_props.Add(new PropSpec { name = propName, endValue = endValOrPlugin, isRelative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType) { m_easeType = easeType; m_easeCurve = null; return this; }
		public TweenParms Ease(AnimationCurve animationCurve) { m_easeType = EaseType.AnimationCurve; m_easeCurve = animationCurve; return this; }
		public TweenParms Loops(int loops) { m_loops = loops; return this; }
		public TweenParms Loops(int loops, LoopType loopType) { m_loops = loops; m_loopType = loopType; return this; }
		public TweenParms Delay(float delay) { m_delay = delay; return this; }
		public TweenParms Id(string id) { m_id = id; return this; }
		public TweenParms IntId(int intId) { m_intId = intId; return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallback function) { m_onStart = function; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback function) { m_onUpdate = function; return this; }
		public TweenParms OnStepComplete(TweenDelegate.TweenCallback function) { m_onStepComplete = function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback function) { m_onComplete = function; return this; }
	}
}
