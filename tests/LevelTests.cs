/*
 * Checks how a level loads, how a brick is handled, how the mice behave and how a level ends,
 * mostly on lab 1 level 2, whose expected grid is kept as rows of text. Grid turns those rows into
 * the format GetArrayString returns, so the loaded grid is compared in one assertion. Tests open
 * levels through LevelSteps, send pointer and click commands, and read state from S_Brick_Manager,
 * S_Cheese, S_Reel, S_SaveManager and the screen. They end by asserting that Engine.Exceptions is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	public class LevelTests
	{
		// Lab 1, level 2 (src/Resources/Levels/lab1_02.xml), as the grid holds it: walls (#), the pre-placed brick (B).
		static readonly string[] Level2 = {
			"...............",
			"...............",
			"...............",
			"###........BB##",
			"...........BB##",
			"...############",
			"...############",
			"...############",
			"...############",
			"###############",
		};

		/// <summary>
		/// Each wall becomes "S  ", each brick "B  " and each empty cell "O", and every row ends
		/// with a newline; for example "#.B" gives "S  OB  ".
		/// </summary>
		static string Grid(IEnumerable<string> rows)
		{
			return string.Concat(rows.Select(r => string.Concat(r.Select(c => c == '#' ? "S  " : c == 'B' ? "B  " : "O")) + "\n"));
		}

		[Fact]
		public void TheLevelLoadsFromItsXmlWithItsWallsReelCheeseMiceBricksAndRail()
		{
			Host host = OpenLevel(2);
			Assert.Equal("universalLevel1", Application.loadedLevelName);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The whole loaded grid must match row by row, walls and the pre-placed brick
			// included.
			Assert.Equal(Grid(Level2), manager.GetArrayString());
			// Reel and cheese positions are grid indices, compared with Vector2 values.
			Assert.Equal(new Vector2(9, 5), S_Reel.instance().GetArrayIndex());
			Assert.Equal(new Vector2(0, 7), S_Cheese.instance().GetArrayIndex());
			Assert.False(S_Cheese.instance().p_cheeseOut);
			Assert.Equal(3, manager.GetMouseCount());
			Assert.All(manager.GetMouseList(), m => Assert.Equal(S_Mouse.MouseState.ON_REEL, m.GetCurrentState()));
			Assert.Equal(S_Brick.BrickStatus.ACTIVE, manager.GetActiveBrickArray().Single().GetStatus());

			string screen = host.Screen();
			Assert.Contains("text \"Level 2\"", screen);
			Assert.Contains("text \"0/3\"", screen);
			Assert.Contains("button BrickButtonI_NORMAL(Clone)", screen);
			Assert.Contains("text \"02\"", screen);
			Assert.Contains("button PlayButton", screen);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ABrickTakenFromTheRailFollowsThePointerTurnsFallsAndLandsOrGoesBackToTheRail()
		{
			Host host = OpenLevel(2);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// Once taken, the brick follows the pointer so that its main tile sits over the cell
			// pointed at; one right click turns it to rotation 1.
			TakeBrick(host, "BrickButtonI_NORMAL(Clone)");
			Assert.True(manager.IsBrickInHand());
			PointAt(host, 1, 8);
			Assert.Equal(new Vector2(1, 8), manager.BrickInHandScript.GetMainTileIndex());
			TestHost.Run(host, "press 1", "release 1");
			Assert.Equal(1, manager.BrickInHandScript.p_rotationIndex);

			// Dropped beside the grid, it goes back to its hook
			TestHost.Run(host, "mouse 30 540", "press 0", "release 0");
			Assert.False(manager.IsBrickInHand());
			Assert.Single(manager.GetActiveBrickArray());
			Assert.Contains("text \"02\"", host.Screen());

			// Dropped standing over the platform, it falls onto it; the rail has one left
			TakeBrick(host, "BrickButtonI_NORMAL(Clone)");
			// Turned once and dropped over 7, 8, the brick is FALLING at first. A second later it
			// is ACTIVE at 7, 7, its tiles fill cells 7, 5 to 7, 8, cell 7, 9 stays empty and the
			// rail shows 01.
			TestHost.Run(host, "press 1", "release 1");
			Drop(host, 7, 8);
			Assert.False(manager.IsBrickInHand());
			S_Brick brick = manager.GetActiveBrickArray().Last();
			Assert.Equal(S_Brick.BrickStatus.FALLING, brick.GetStatus());
			TestHost.Run(host, "wait 1");
			Assert.Equal(new Vector2(7, 7), brick.GetMainTileIndex());
			Assert.Equal(S_Brick.BrickStatus.ACTIVE, brick.GetStatus());
			for (int y = 5; y <= 8; y++) Assert.Equal(S_ArrayElement.Type.BRICK_TILE, manager.GetArrayIndex(7, y).elementType);
			Assert.Null(manager.GetArrayIndex(7, 9));
			Assert.Contains("text \"01\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void PlayLetsTheMiceGoOneByOneToWalkClimbTurnFallDieAndEat()
		{
			Host host = OpenLevel(2);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			List<S_Mouse> mice = manager.GetMouseList().ToList();
			HashSet<S_Mouse.MouseState> first = new HashSet<S_Mouse.MouseState>(), others = new HashSet<S_Mouse.MouseState>();
			// Collects every state seen for the first mouse and for the others on each checked
			// frame, skipping destroyed mice; it returns false so it never ends a wait by itself.
			Func<bool> watch = () =>
			{
				first.UnionWith(mice.Take(1).Where(m => m).Select(m => m.GetCurrentState()));
				others.UnionWith(mice.Skip(1).Where(m => m).Select(m => m.GetCurrentState()));
				return false;
			};

			host.Execute("click PlayButton");
			Assert.True(S_Cheese.instance().p_cheeseOut);
			TestHost.Until(host, () => watch() || mice[0].GetCurrentState() == S_Mouse.MouseState.WALK);
			Assert.Equal(S_Mouse.MouseState.ON_REEL, mice[1].GetCurrentState());
			float firstOff = Time.time;
			TestHost.Until(host, () => watch() || mice[1].GetCurrentState() == S_Mouse.MouseState.WALK);
			// The second mouse starts walking 2.9 to 3.1 seconds after the first did.
			Assert.InRange(Time.time - firstOff, 2.9f, 3.1f);

			// The first mouse turns at the wall and jumps into the pit: too high
			TestHost.Until(host, () => watch() || !mice[0]);
			Assert.Superset(new HashSet<S_Mouse.MouseState> { S_Mouse.MouseState.WALK, S_Mouse.MouseState.TURN, S_Mouse.MouseState.JUMP_DOWN, S_Mouse.MouseState.FALLING }, first);
			// The stats count the death as a fall from too high, and the manager's count drops to
			// 2.
			Assert.Equal(1, S_StatsManager.instance().GetStat(S_StatsManager.StatTypes.MICE_KILLED_HEIGHT));
			Assert.Equal(2, manager.GetMouseCount());

			// A step for the others: they climb it and the shelf, and eat
			TakeBrick(host, "BrickButtonI_NORMAL(Clone)");
			Drop(host, 4, 5);
			TestHost.Until(host, () => watch() || mice.Skip(1).All(m => m.GetCurrentState() == S_Mouse.MouseState.EAT));
			Assert.Superset(new HashSet<S_Mouse.MouseState> { S_Mouse.MouseState.WALK, S_Mouse.MouseState.TURN, S_Mouse.MouseState.JUMP_UP, S_Mouse.MouseState.MOVE_TO_CHEESE, S_Mouse.MouseState.EAT }, others);
			Assert.DoesNotContain(S_Mouse.MouseState.FALLING, others);
			Assert.Contains("text \"2/3\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AWinShowsTheSummaryAndIsSavedForTheMapAndALossShowsTheGameOverPanel()
		{
			Host host = OpenLevel(1);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The speed toggle sets time scale 3; once the level ends it is back to 1.
			TestHost.Run(host, "click PlayButton", "wait 0.5", "click SpeedToggle");
			Assert.Equal(3f, Time.timeScale);
			TestHost.Until(host, manager.GetLevelEnded);
			Assert.Equal(1f, Time.timeScale);
			// One frame lets the summary panel appear on screen before it is read.
			host.Frames(1);
			string screen = host.Screen();
			Assert.Contains("text \"Level complete!\"", screen);
			Assert.Contains("button WinNext", screen);
			Assert.Contains("button WinQuit", screen);
			S_SummaryScreen summary = UnityEngine.Object.FindObjectOfType<S_SummaryScreen>();
			TestHost.Until(host, () => summary.p_levelMarkLabel.text != "");
			// All three mice survived, giving 3/3 and the top mark; the win is in the save and the
			// save file exists on disk.
			Assert.Equal("3/3", summary.p_statsLabel.text);
			Assert.Equal("Perfect!", summary.p_levelMarkLabel.text);
			LevelInfo saved = S_SaveManager.instance.GetLevelInfo(0, 0);
			Assert.Equal(3, saved.miceSurvived);
			Assert.True(File.Exists(S_SaveManager.instance.filePath));

			// Back on the map, the won level index 0 has a gold cog and level index 1 a new cog.
			TestHost.Run(host, "click WinQuit", "wait 3");
			Assert.Equal("mapa", Application.loadedLevelName);
			S_Cog[] cogs = UnityEngine.Object.FindObjectsOfType<S_Cog>();
			Assert.Equal(S_Cog.CogType.GOLD, cogs.Single(c => c.GetLevelNumber() == 0).cogType);
			S_Cog next = cogs.Single(c => c.GetLevelNumber() == 1);
			Assert.Equal(S_Cog.CogType.NEW, next.cogType);

			// Level 2 without a brick: every mouse falls into the pit
			Click(host, next);
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded());
			manager = S_Brick_Manager.instance();
			TestHost.Run(host, "click PlayButton", "wait 0.5", "click SpeedToggle");
			// With every mouse lost, the game-over panel shows in place of the summary and nothing
			// is saved for level index 1.
			TestHost.Until(host, manager.GetLevelEnded);
			Assert.Equal(0, manager.GetMouseCount());
			host.Frames(1);
			screen = host.Screen();
			Assert.Contains("text \"No mouse made it\"", screen);
			Assert.Contains("button GameOverRestart", screen);
			Assert.Contains("button GameOverQuit", screen);
			Assert.DoesNotContain("Level complete!", screen);
			Assert.Null(S_SaveManager.instance.GetLevelInfo(0, 1));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void QuitInThePauseMenuGoesBackToTheMap()
		{
			Host host = OpenLevel(1);
			// The pause menu hides the speed toggle; quitting to the map restores time scale 1,
			// and the map shows a new cog.
			TestHost.Run(host, "click PlayButton", "wait 1", "click PauseToggle");
			Assert.Equal(0f, Time.timeScale);
			string screen = host.Screen();
			Assert.Contains("button Resume", screen);
			Assert.Contains("text \"Quit to map\"", screen);
			Assert.DoesNotContain("button SpeedToggle", screen);
			TestHost.Run(host, "click QuitToMenu", "wait 3");
			Assert.Equal("mapa", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("button CogNew(Clone)", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
