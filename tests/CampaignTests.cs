using System;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	// The campaign: the last level of lab 1 won opens lab 2 on the map; the stats of a finished level are saved.
	public class CampaignTests
	{
		// The save holds these levels won with 3 mice (lab and level 0-based), with the anima of lab 1 level 13.
		static void Won(string home, int lab, int levels, bool labCompleted = false)
		{
			TestHost.StartIn(home, TestHost.ToMenu);
			S_SaveManager save = S_SaveManager.instance;
			// Twenty levels to a lab: l / 20 is the lab and l % 20 the level. Won(home, 1, 11)
			// saves 31 levels, all of lab 1 and levels 1 to 11 of lab 2.
			for (int l = 0; l < 20 * lab + levels; l++)
			{
				// l == 12 is lab 1, level 13, the only level saved with an anima stone.
				int anima = l == 12 ? 1 : 0;
				save.AddLevelInfoToList(new LevelInfo { worldNumber = l / 20, levelNumber = l % 20, miceSurvived = 3, animaCollected = anima, maximumAmountOfAnima = anima });
			}
			save.SaveGameToXml();
			// Marks lab 1, index 0, completed.
			if (labCompleted) save.SaveWorldCompleted(0);
		}

		// The brick from its hook on the rail, turned, dropped over a cell of the grid.
		static void Place(Host host, string button, int x, int y, int turns = 0)
		{
			TakeBrick(host, "BrickButton" + button + "(Clone)");
			Drop(host, x, y, turns);
			// The pause lets the brick come to rest before the next one is taken.
			TestHost.Run(host, "wait 1.5");
		}

		static void PlayToTheEnd(Host host)
		{
			TestHost.Run(host, "click PlayButton", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, S_Brick_Manager.instance().GetLevelEnded);
			// All three mice must finish; a level won with fewer fails here.
			Assert.Equal(3, S_Brick_Manager.instance().GetMouseList().Count(m => m.HasFinishedLevel()));
		}

		static int Stat(S_StatsManager.StatTypes type) { return S_StatsManager.instance().GetStat(type); }

		[Fact]
		public void WinningTheLastLevelOfLab1OpensLab2OnTheMap()
		{
			string home = TestHost.NewHome();
			// Lab 1 levels 1 to 19 won, leaving level 20 as the last.
			Won(home, 0, 19);
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			// Lab 2 still carries its to-do sticker before lab 1 is finished.
			Assert.True(S_MapManager.instance().worldMaps[1].toDoSticker.activeSelf);

			// Lab 1 level 20: two Os fill the pit, the T is a step to the wall, an O and the I standing a way down
			TestHost.Run(host, "click Lab1/Level20/CogNew(Clone)");
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded() && !S_BrickHolder.instance().AreBricksMoving());
			Place(host, "O_NORMAL", 3, 8);
			// The same cell twice: two Os are needed to fill the pit.
			Place(host, "O_NORMAL", 3, 8);
			Place(host, "O_NORMAL", 11, 8);
			Place(host, "T_NORMAL", 7, 8);
			Place(host, "I_NORMAL", 10, 7, 1);
			// The hint stays up while the rail holds more bricks than hooks, and is gone after the
			// win.
			Assert.Contains("text \"More bricks than hooks: drag the rail to see them all.\"", host.Screen());
			PlayToTheEnd(host);
			TestHost.Run(host, "wait 1.5");
			Assert.DoesNotContain("More bricks than hooks", host.Screen());

			// Back on the map the lab-completed sequence moves on to lab 2 and ticks its boxes, then the new lab's video
			TestHost.Run(host, "click WinNext");
			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null && S_MapManager.instance().currentWorldIndex == 1);
			TestHost.Run(host, "wait 2");
			string screen = host.Screen();
			Assert.Contains("text \"Lab 2\"", screen);
			// Counts the lines that show a tick: two boxes ticked.
			Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("text \"✓\"")));
			Assert.True(S_SaveManager.instance.GetIfWorldCompletedInfo(0));
			TestHost.Until(host, () => Application.loadedLevelName == "videoPlayer_ffmpeg");
			// Space skips the lab's video.
			TestHost.Run(host, "wait 0.5", "key Space");
			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null);
			TestHost.Run(host, "wait 2");
			Assert.Equal(1, S_MapManager.instance().currentWorldIndex);
			Assert.False(S_MapManager.instance().worldMaps[1].toDoSticker.activeSelf);
			Assert.Contains("button CogNew(Clone)", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheStatsOfAFinishedLevelAreAddedToTheSavedStatsAndSurviveARestart()
		{
			string home = TestHost.NewHome();
			// All of lab 1 and lab 2 levels 1 to 11 are won and lab 1 is marked completed, so
			// level 12 of lab 2 is played here.
			Won(home, 1, 11, true);
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3", "click Lab2/Level12/CogNew(Clone)" }).ToArray());
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded() && !S_BrickHolder.instance().AreBricksMoving());
			S_Brick_Manager manager = S_Brick_Manager.instance();

			// Lab 2 level 12 played without bricks: the first mouse falls from the ledge and dies; undo puts it back on the reel
			host.Execute("click PlayButton");
			// The count drops from three to two when the first mouse dies in the fall.
			TestHost.Until(host, () => manager.GetMouseCount() == 2);
			TestHost.Run(host, "click UndoButton", "wait 1.5");
			Assert.Equal(3, manager.GetMouseCount());

			// Then won: the jelly O takes the fall, the L is a stair up the step
			Place(host, "O_RUBBER", 4, 6);
			Place(host, "L_NORMAL", 7, 6);
			PlayToTheEnd(host);
			TestHost.Run(host, "wait 1.5", "click WinQuit", "wait 2");

			// A restart in the same home, so the stats below come from the save on disk.
			TestHost.StartIn(home, TestHost.ToMenu);
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED));
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_HEIGHT));
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.UNDO_USED));
			Assert.Equal(2, Stat(S_StatsManager.StatTypes.BRICKS_BUILDED));
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.BRICKS_JELLY_BUILDED));
			Assert.True(Stat(S_StatsManager.StatTypes.MICE_TRAVELED_TILES) > 0);
			// 31 levels from the save plus the one just won.
			Assert.Equal(32, Stat(S_StatsManager.StatTypes.LEVELS_COMPLETED));
			// One anima from the save with lab 1 level 13, plus three from the level played.
			Assert.Equal(1 + 3, Stat(S_StatsManager.StatTypes.ANIMA_SHARDS));
			Assert.Equal(32, Stat(S_StatsManager.StatTypes.GOLDEN_COGS));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
