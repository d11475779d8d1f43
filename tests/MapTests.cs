/*
 * Drives the campaign map through the game host and checks what it shows for a given saved
 * progress. Most tests fill the save in a first run, write it with SaveGameToXml, then start again
 * in the same home and open the map, so the map is built from the reloaded file. Assertions read
 * the managers' fields and the dump from host.Screen(), whose lines begin with "text" or "button".
 */
using System;
using System.Globalization;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;

namespace MouseCraftTests
{
	public class MapTests
	{
		// The game writes the save through S_SaveManager; started again, it reads it and the campaign button opens the map.
		static Host OpenMap(string home, Action<S_SaveManager> prepare, params string[] then)
		{
			// The first start only reaches the menu, so that S_SaveManager.instance exists with a
			// fresh save for prepare to fill.
			TestHost.StartIn(home, TestHost.ToMenu);
			prepare(S_SaveManager.instance);
			S_SaveManager.instance.SaveGameToXml();
			return TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).Concat(then).ToArray());
		}

		/// <summary>
		/// maximumAmountOfAnima is fixed at 3, so anima is a count out of three, and mice is the
		/// number that survived.
		/// </summary>
		static void Won(S_SaveManager save, int lab, int level, int anima, int mice)
		{
			save.AddLevelInfoToList(new LevelInfo { worldNumber = lab, levelNumber = level, animaCollected = anima, miceSurvived = mice, maximumAmountOfAnima = 3 });
		}

		/// <summary>
		/// Wins level indices 0 to 19 with every mouse alive and the same anima on each; for
		/// example, anima 2 adds 40 to the total.
		/// </summary>
		static void WonLab(S_SaveManager save, int lab, int anima)
		{
			for (int level = 0; level < 20; level++) Won(save, lab, level, anima, 3);
		}

		[Fact]
		public void TheMapOpensOnTheFirstLabNotCompletedWithACogForEachAvailableLevelAndTheAnima()
		{
			Host host = OpenMap(TestHost.NewHome(), save =>
			{
				WonLab(save, 0, 2);
				// Saving lab 0 as completed means the map opens straight on lab 2, unlike the last
				// test, which leaves this out and sees the lab-completed sequence play.
				save.SaveWorldCompleted(0);
				// The three entries each earn a different cog: full anima and mice, one anima of
				// three, and full anima with a mouse lost.
				Won(save, 1, 0, 3, 3);
				Won(save, 1, 1, 1, 3);
				Won(save, 1, 2, 3, 2);
			});
			S_MapManager map = S_MapManager.instance();
			Assert.Equal("mapa", Application.loadedLevelName);
			Assert.Equal(1, map.currentWorldIndex);
			// The expected order runs from level 0 to 3, with CogNew on the first unplayed level;
			// spawnedCogs holds them the other way round, hence Reverse.
			Assert.Equal(new[] { "CogGold(Clone)", "CogSilver(Clone)", "CogBrown(Clone)", "CogNew(Clone)" },
				map.worldMaps[1].spawnedCogs.Select(c => c.name).Reverse().ToArray());
			string screen = host.Screen();
			Assert.Contains("text \"Lab 2\"", screen);
			// The anima total is 20 × 2 in lab 0 plus 3 + 1 + 3 in lab 1, which gives 40 + 7 = 47.
			Assert.Contains("text \"47\"", screen);
			foreach (string cog in new[] { "CogGold", "CogSilver", "CogBrown", "CogNew" })
				Assert.Contains("button " + cog + "(Clone)", screen);
			Assert.DoesNotContain("To open this lab:", screen);
			Assert.Equal("Active", map.worldSpriteIndicators[1].CurAnimName);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnOldPlainTextSaveIsReadAsTheProgress()
		{
			string home = TestHost.NewHome();
			System.IO.File.WriteAllText(System.IO.Path.Combine(home, "Documents") + "\\MiriZa\\MouseCraft\\save.xml",
				"<?xml version=\"1.0\"?><save><puzzle><level worldNumber=\"0\" levelNumber=\"0\" animaCollected=\"0\" miceNumber=\"3\" maximumAnima=\"0\" /><world number=\"2\" /></puzzle><arcade /><version versionNumber=\"3\" /></save>");
			TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			// Level 0 has 0 of 0 anima and 3 mice, for which a gold cog is expected, then a new
			// cog for level 1.
			Assert.Equal(new[] { "CogGold(Clone)", "CogNew(Clone)" },
				S_MapManager.instance().worldMaps[0].spawnedCogs.Select(c => c.name).Reverse().ToArray());
			// the old arcade tag is dropped, the progress kept; the completed world is the one the save names
			Assert.True(S_SaveManager.instance.GetIfWorldCompletedInfo(2));
			Assert.False(S_SaveManager.instance.GetIfWorldCompletedInfo(0));
		}

		[Fact]
		public void IndicatorsAndArrowsMoveBetweenLabsAndALabShortOfAnimaStaysLocked()
		{
			Host host = OpenMap(TestHost.NewHome(), save =>
			{
				// Every level of lab 0 is won with no anima, so the shown total is 0, while lab 2
				// asks for 1.
				for (int level = 0; level < 20; level++) Won(save, 0, level, 0, 3);
				save.SaveWorldCompleted(0);
			}, "click NextWorld", "wait 0.5");
			S_MapManager map = S_MapManager.instance();
			Assert.Equal(1, map.currentWorldIndex);
			Assert.Equal(new Vector3(40f, 0f, -25f), map.mainCamera.transform.position);
			string screen = host.Screen();
			Assert.Contains("text \"0\"", screen);
			Assert.Contains("text \"To open this lab:\"", screen);
			Assert.Contains("text \"Collect anima:\"", screen);
			Assert.Equal("1", map.worldMaps[1].animaNeededLabel.text);
			Assert.Single(screen.Split('\n'), l => l.StartsWith("text \"✓\""));
			Assert.Empty(map.worldMaps[1].spawnedCogs);
			Assert.DoesNotContain("button Cog", screen);

			// Lab4Indicator selects index 3; the indices are zero-based, and no NextWorld button
			// is offered there.
			TestHost.Run(host, "click Lab4Indicator", "wait 0.5");
			Assert.Equal(3, map.currentWorldIndex);
			Assert.Equal("Active", map.worldSpriteIndicators[3].CurAnimName);
			screen = host.Screen();
			Assert.Contains("text \"Lab 4\"", screen);
			Assert.DoesNotContain("button NextWorld", screen);

			TestHost.Run(host, "click PreviousWorld", "click PreviousWorld", "wait 0.5");
			Assert.Equal(1, map.currentWorldIndex);
			TestHost.Run(host, "click Lab1Indicator", "wait 0.5");
			screen = host.Screen();
			Assert.Contains("text \"Lab 1\"", screen);
			// On index 0 there is no PreviousWorld button, and the won levels show their cogs
			// again.
			Assert.DoesNotContain("button PreviousWorld", screen);
			Assert.Contains("button CogSilver(Clone)", screen);
		}

		[Fact]
		public void AFeatureShowsItsBlueprintWhenClickedAndALockedOneSaysSoWhileTheCogsBehindItWait()
		{
			Host host = OpenMap(TestHost.NewHome(), save =>
			{
				for (int level = 0; level < 5; level++) Won(save, 0, level, 1, 3);
			});
			// Level6 is index 5, the first level after the five won ones. Its point is read before
			// any blueprint opens, in the invariant culture so that the coordinates use a dot.
			Vector3 cog = ScreenView.PointOf("Lab1/Level6/CogNew(Clone)").Value;
			string clickCog = string.Format(CultureInfo.InvariantCulture, "click {0} {1}", cog.x, cog.y);
			TestHost.Run(host, "click FeatureAnima", "wait 1.5");
			string screen = host.Screen();
			Assert.Contains("text \"Anima stone\"", screen);
			Assert.Contains("text \"Mice collect the anima stones they walk over. Anima opens new labs.\"", screen);
			Assert.DoesNotContain("Cog", screen);
			// While the blueprint is open, a click on the cog must not load the level, so the
			// scene stays on the map.
			TestHost.Run(host, clickCog, "wait 1.5");
			Assert.Equal("mapa", Application.loadedLevelName);

			TestHost.Run(host, "click BluePrintClose", "wait 1.5");
			screen = host.Screen();
			Assert.DoesNotContain("Anima stone", screen);
			Assert.DoesNotContain("button BluePrintClose", screen);

			TestHost.Run(host, "click NextWorld", "wait 0.5", "click FeatureWater", "wait 1.5");
			screen = host.Screen();
			Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("text \"Locked\"")));
			Assert.Contains("button BluePrintClose", screen);

			// Once the blueprint is closed and the map is back on lab 1, the same click loads the
			// premade level scene.
			TestHost.Run(host, "click BluePrintClose", "wait 1.5", "click PreviousWorld", "wait 1", clickCog, "wait 1.5");
			Assert.Equal("universalLevel1", Application.loadedLevelName);
		}

		[Fact]
		public void TheMenuButtonLeadsBackToTheMenuAndACogLoadsItsLevel()
		{
			Host host = OpenMap(TestHost.NewHome(), save => Won(save, 0, 0, 3, 3), "click MenuButton", "wait 2.5");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.Contains("button Campaign", host.Screen());

			TestHost.Run(host, "click Campaign", "wait 3");
			Assert.Empty(Engine.Exceptions);
			// Cogs are clicked by their Lab/Level/cog path; Level2 of Lab1 maps to level number 1
			// of world 0, as asserted below.
			TestHost.Run(host, "click Lab1/Level2/CogNew(Clone)", "wait 1.5");
			Assert.Equal("universalLevel1", Application.loadedLevelName);
			S_LevelLoader loader = S_LevelLoader.instance();
			Assert.True(loader.playingPremadeLevel);
			Assert.Equal(0, loader.GetWorldNumber());
			Assert.Equal(1, loader.GetLevelNumber());
			Assert.Equal(loader.GetLevelXML().text, loader.currentLevelToLoadXmlString);
		}

		[Fact]
		public void WinningALabsLastLevelPlaysTheLabCompletedSequenceAndOpensTheNextLab()
		{
			string home = TestHost.NewHome();
			// Without SaveWorldCompleted, lab 0's twenty wins make the map play the completed
			// sequence on opening, with no cog clickable yet.
			Host host = OpenMap(home, save => WonLab(save, 0, 2));
			S_MapManager map = S_MapManager.instance();
			Assert.True(AudioController.IsPlaying("LabComplete"));
			Assert.DoesNotContain("button Cog", host.Screen());

			// After 2.5 s the map has moved to lab 2 and both labs show check marks; 2.5 s more
			// and it leaves for the new-world video.
			TestHost.Run(host, "wait 2.5");
			Assert.Equal(1, map.currentWorldIndex);
			string screen = host.Screen();
			Assert.Contains("text \"Lab 2\"", screen);
			Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("text \"✓\"")));

			TestHost.Run(host, "wait 2.5");
			Assert.Equal("videoPlayer_ffmpeg", Application.loadedLevelName);
			Assert.Equal(S_VideoManager.VideoType.NEW_WORLD, S_VideoManager.instance().GetCurrentVideoType());

			// On a fresh start the completion is already saved, so the map opens on lab 2 with no
			// sequence and a new cog.
			host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			Assert.True(S_SaveManager.instance.GetIfWorldCompletedInfo(0));
			Assert.Equal(1, S_MapManager.instance().currentWorldIndex);
			Assert.False(AudioController.IsPlaying("LabComplete"));
			Assert.Contains("button CogNew(Clone)", host.Screen());
		}
	}
}
