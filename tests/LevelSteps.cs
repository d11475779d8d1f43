// What a player does in a level, as the tests do it through the script device: the pointer over a screen point or a
// cell of the grid, a brick taken from the rail, a click on a visible object, a level opened from the map or the menu.
using System.Globalization;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;

namespace MouseCraftTests
{
	public static class LevelSteps
	{
		public static void MouseAt(Host host, Vector3 p)
		{
			// Invariant culture keeps "." as the decimal point in the command whatever the locale.
			host.Execute(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y));
		}

		/// <summary>The pointer over a cell of the grid.</summary>
		public static void PointAt(Host host, int x, int y)
		{
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The cell goes to a world position, then to a screen point through the brick camera.
			MouseAt(host, manager.GetBrickCamera().WorldToScreenPoint(manager.CalculateBrickPosition(new Vector2(x, y))));
		}

		/// <summary>Takes a brick from its hook on the rail: press on it and hold a moment.</summary>
		public static void TakeBrick(Host host, string button)
		{
			MouseAt(host, ScreenView.PointOf(button).Value);
			// Holding for two frames makes the press take the brick.
			TestHost.Run(host, "press 0", "frames 2", "release 0");
		}

		/// <summary>The brick in hand, turned (right button) and dropped with its main tile over a cell of the grid.</summary>
		public static void Drop(Host host, int x, int y, int turns = 0)
		{
			// Each right-button press and release turns the brick once.
			for (int i = 0; i < turns; i++) TestHost.Run(host, "press 1", "release 1");
			PointAt(host, x, y);
			TestHost.Run(host, "press 0", "release 0");
		}

		/// <summary>A brick from its hook, dropped with its main tile over a cell of the grid (it falls).</summary>
		public static void PlaceBrick(Host host, string button, int x, int y)
		{
			TakeBrick(host, button);
			Drop(host, x, y);
		}

		public static void Click(Host host, Component c)
		{
			// Single throws unless the component is among the clickables exactly once.
			Vector3 p = ScreenView.Clickables().Single(pair => pair.Key.transform == c.transform).Value;
			host.Execute(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
		}

		/// <summary>From the map, the cog of a lab 1 level (1-based); the levels before it were won in an earlier game (the
		/// save written through S_SaveManager, read when the game starts again).</summary>
		public static Host OpenLevel(int level)
		{
			string home = TestHost.NewHome();
			// A first start writes a save with every earlier level won with three mice. The second
			// start then reads it.
			if (level > 1)
			{
				TestHost.StartIn(home, TestHost.ToMenu);
				for (int won = 0; won < level - 1; won++)
					S_SaveManager.instance.AddLevelInfoToList(new LevelInfo { worldNumber = 0, levelNumber = won, miceSurvived = 3 });
				S_SaveManager.instance.SaveGameToXml();
			}
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			if (level == 1) S_Settings.Instance.ChangeTutorialsDisabled();	// level 1 is the guided start: played here without it
			// Cogs count levels from 0.
			Click(host, Object.FindObjectsOfType<S_Cog>().Single(c => c.GetLevelNumber() == level - 1));
			WaitForLevel(host);
			return host;
		}

		/// <summary>From the menu, a level of the campaign (lab and level 1-based), through S_LevelLoader.</summary>
		public static Host OpenLevel(int lab, int level)
		{
			Host host = TestHost.Start(TestHost.ToMenu);
			S_LevelLoader.instance().LoadPremadeLevel(lab - 1, level - 1, S_LevelLoader.LoadType.PLAY);
			WaitForLevel(host);
			Xunit.Assert.Equal("universalLevel" + lab, Application.loadedLevelName);
			return host;
		}

		/// <summary>Until the level is loaded and its bricks are on the rail.</summary>
		public static void WaitForLevel(Host host)
		{
			// The manager is null while the scene loads, so it is checked before anything else.
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded()
				&& !S_BrickHolder.instance().AreBricksMoving() && (S_Brick_Manager.instance().worldNumber + S_Brick_Manager.instance().GetLevelNumber() == 0 || !S_BrickHolder.instance().moving));
		}
	}
}
