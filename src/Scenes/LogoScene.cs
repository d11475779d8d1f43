// The logo scene, built in code: S_Logo with the logo panel and the overlay panel whose transitions it drives.
using UnityEngine;

namespace Scenes
{
	public static class LogoScene
	{
		public static void Build()
		{
			GameObject root = Kit.Layer(Kit.Make("Logo", null, 0f, 0f, 10f), "GUI");
			S_Logo logo = Kit.Make("LogoScript", root.transform).AddComponent<S_Logo>();
			logo.logoPanel = Panel("LogoPanel", root.transform, "MiriZa", 1f);
			logo.overlayPanel = Panel("OverlayPanel", root.transform, "", 0.5f);
		}

		// A panel that starts hidden, with a placeholder picture and, for the logo, its name as text.
		static UIPanel Panel(string name, Transform parent, string text, float duration)
		{
			GameObject go = Kit.Make(name, parent);
			UIPanel panel = go.AddComponent<UIPanel>();
			foreach (UIPanelManager.SHOW_MODE mode in new[] { UIPanelManager.SHOW_MODE.BRING_IN, UIPanelManager.SHOW_MODE.DISMISS })
				panel.GetTransition(mode).animParams[0].duration = duration;
			Kit.Quad(go, 700f, 600f);
			if (text.Length > 0) Kit.Text(name + "Text", go.transform, 0f, 0f, text, 2f);
			go.SetActive(false);
			return panel;
		}
	}
}
