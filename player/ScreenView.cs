// The text "screen": what is visible (texts, clickable objects) and where, through the cameras that draw it.
using System.Text;
using UnityEngine;

namespace MouseCraftPlayer
{
	public static class ScreenView
	{
		/// <summary>The screen point of a visible clickable object, by name or path.</summary>
		public static Vector3? PointOf(string nameOrPath)
		{
			return null;
		}

		public static void Describe(StringBuilder sb)
		{
		}
	}
}
