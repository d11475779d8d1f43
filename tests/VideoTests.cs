using System;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	public class VideoTests
	{
		/// <summary>
		/// Lab and level are zero-based. Each call records a win with all 3 mice and 2 of 3 anima.
		/// </summary>
		static void Won(S_SaveManager save, int lab, int level)
		{
			save.AddLevelInfoToList(new LevelInfo { worldNumber = lab, levelNumber = level, animaCollected = 2, miceSurvived = 3, maximumAmountOfAnima = 3 });
		}

		[Fact]
		public void TheGalleryPlaysAnUnlockedVideoWithItsSubtitlesInTheCurrentLanguageAndReturnsToTheMenu()
		{
			// The first start creates the save in a fresh home. The second start in the same home
			// reads the win written here.
			string home = TestHost.NewHome();
			TestHost.StartIn(home, TestHost.ToMenu);
			Won(S_SaveManager.instance, 0, 3);
			S_SaveManager.instance.SaveGameToXml();

			// LanguagesRight picks the next language, so the texts checked below are in that
			// language.
			Host host = TestHost.StartIn(home, "wait 1", "click LanguagesRight", "click Launch", "wait 2", "key Space", "wait 3.5", "click Videos", "wait 1");
			string screen = host.Screen();
			Assert.Contains("text \"Kamień animy\"", screen);
			// Exactly one gallery entry is still locked.
			Assert.Single(screen.Split('\n'), l => l.StartsWith("text \"Zablokowany\""));

			TestHost.Run(host, "click Video2", "wait 2.5");
			// The ffmpeg player scene is the default; the next test turns it off to get
			// "videoPlayer".
			Assert.Equal("videoPlayer_ffmpeg", Application.loadedLevelName);
			Assert.Equal(S_VideoManager.VideoType.CUTSCENE, S_VideoManager.instance().GetCurrentVideoType());
			Assert.Contains("text \"Kamień animy! Świeci dziwną mocą.\"", host.Screen());
			TestHost.Run(host, "wait 1.5");
			Assert.Contains("text \"Zbieraj kamienie animy: otwierają nowe laboratoria.\"", host.Screen());

			// By now the video has run out on its own and returned to the menu, without a click.
			TestHost.Run(host, "wait 3.5");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.False(S_VideoManager.instance().GetIsPlayingMovie());
			Assert.Contains("button Video2", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		// The MovieTexture player ("videoPlayer"), chosen by the settings before the video manager wakes.
		[Fact]
		public void AClickSkipsTheVideoBackToTheMenu()
		{
			Host host = TestHost.Start("wait 1");
			// This is set before the menu steps run, since the video manager reads it when it
			// wakes.
			S_Settings.Instance.useFFmpegVideos = false;
			TestHost.Run(host, TestHost.ToMenu.Skip(1).Concat(new[] { "click Videos", "wait 1", "click Video1", "wait 2.5" }).ToArray());
			Assert.Equal("videoPlayer", Application.loadedLevelName);
			Assert.Contains("text \"Build paths of bricks and lead the mice to the cheese.\"", host.Screen());

			TestHost.Run(host, "click 960 540");
			// The skip plays the ToggleOff sound.
			Assert.True(AudioController.IsPlaying("ToggleOff"));
			Assert.DoesNotContain("text \"Build paths", host.Screen());
			// the 6 s video would still be playing
			TestHost.Run(host, "wait 3");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.Contains("button Video1", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		// The brick from its hook on the rail, dropped with its main tile over a cell of the grid (it falls).
		static void Drop(Host host, string button, int x, int y)
		{
			// 0.6 s lets the dropped brick fall onto the grid.
			PlaceBrick(host, "BrickButton" + button + "(Clone)", x, y);
			TestHost.Run(host, "wait 0.6");
		}

		static S_Brick_Manager LevelLoaded(Host host)
		{
			// The test waits for the bricks on the rail to stop moving, so the next drop hits the
			// right hook.
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded() && !S_BrickHolder.instance().AreBricksMoving());
			return S_Brick_Manager.instance();
		}

		// The new-world video after the lab-completed sequence, back to the map; there lab 2 level 2, the anima feature's
		// first level, won: its presenter's click plays the cut-scene over the level, then the blueprint, and the level ends.
		[Fact]
		public void TheNewLabVideoReturnsToTheMapAndTheAnimaPresentersCutScenePlaysOverItsLevel()
		{
			string home = TestHost.NewHome();
			TestHost.StartIn(home, TestHost.ToMenu);
			// i/20 is the lab and i%20 the level. For 0..20 that is all of lab 1 plus level 1 of
			// lab 2, so the campaign opens on the new-lab video.
			for (int i = 0; i < 21; i++) Won(S_SaveManager.instance, i / 20, i % 20);
			S_SaveManager.instance.SaveGameToXml();
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			S_VideoManager videos = S_VideoManager.instance();

			TestHost.Until(host, () => Application.loadedLevelName == "videoPlayer_ffmpeg");
			Assert.Equal(S_VideoManager.VideoType.NEW_WORLD, videos.GetCurrentVideoType());
			TestHost.Run(host, "wait 1");
			Assert.Contains("text \"A new lab is open!\"", host.Screen());
			// the map destroys the video it kept and shows the new lab's next cog
			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null && !videos.GetIsPlayingMovie());
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_Video>());
			// Index 1 is lab 2.
			Assert.Equal(1, S_MapManager.instance().currentWorldIndex);
			TestHost.Until(host, () => host.Screen().Contains("button CogNew(Clone)"));

			// Lab 2 level 2: the I is a step before the wall; the presenter drops beside the cheese
			host.Execute("click Lab2/Level2/CogNew(Clone)");
			S_Brick_Manager level = LevelLoaded(host);
			Drop(host, "I_NORMAL", 8, 1);
			TestHost.Run(host, "click PlayButton", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, () => host.Screen().Contains("button PresenterANIMA(Clone)"));
			Assert.Equal(2, level.GetNumberOfCollectedAnima());

			// its click: the cut-scene over the level, with its subtitles
			TestHost.Run(host, "click PresenterANIMA(Clone)");
			TestHost.Until(host, () => host.Screen().Contains("text \"An anima stone! It glows with a strange power.\""), 300);
			Assert.Equal(S_VideoManager.VideoType.CUTSCENE, videos.GetCurrentVideoType());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<S_Video>());
			Assert.Contains("button PauseToggle", host.Screen());
			// The same manager instance means the cut-scene played over the level without
			// reloading it.
			Assert.True(level == S_Brick_Manager.instance());
			TestHost.Run(host, "wait 2");
			Assert.Contains("text \"Collect the anima stones: they open new labs.\"", host.Screen());

			// back to the level: the blueprint, whose OK lets the level end
			TestHost.Until(host, () => !videos.GetIsPlayingMovie(), 300);
			// Destroyed objects go at the end of the frame, so the search is made one frame later.
			TestHost.Run(host, "frames 1");
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_Video>());
			// Depth clear flags mean the GUI camera draws over the level again.
			Assert.Equal(CameraClearFlags.Depth, S_GUICamera_MouseCraft.instance().orthoCamera.clearFlags);
			Assert.False(level.GetLevelEnded());
			TestHost.Until(host, () => host.Screen().Contains("button BluePrintOK"), 300);
			Assert.Contains("text \"Anima stone\"", host.Screen());
			TestHost.Run(host, "click BluePrintOK");
			TestHost.Until(host, level.GetLevelEnded, 300);
			TestHost.Run(host, "wait 1");
			Assert.Contains("text \"Level complete!\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		// Lab 4 level 20, the last level, won: Next level plays the outro, which returns to the map of the completed lab 4.
		[Fact]
		public void NextLevelAfterTheLastLevelOfLab4PlaysTheOutroAndReturnsToTheMap()
		{
			string home = TestHost.NewHome();
			TestHost.StartIn(home, TestHost.ToMenu);
			// For 0..78 this wins all of labs 1 to 3 and levels 1 to 19 of lab 4, leaving level 20
			// to win here.
			for (int i = 0; i < 79; i++) Won(S_SaveManager.instance, i / 20, i % 20);
			S_SaveManager.instance.SaveGameToXml();
			// Only labs 1 to 3 are marked completed; lab 4 is checked as completed after this win.
			for (int lab = 0; lab < 3; lab++) S_SaveManager.instance.SaveWorldCompleted(lab);
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3", "click Lab4/Level20/CogNew(Clone)" }).ToArray());
			S_VideoManager videos = S_VideoManager.instance();

			// The bomb between the two standing Is, the indestructible O into the acid; once a mouse has the token, the bomb destroyed
			S_Brick_Manager level = LevelLoaded(host);
			Drop(host, "O_EXPLODING", 5, 5);
			Drop(host, "O_INDESTRUCTIBLE", 9, 4);
			TestHost.Run(host, "click PlayButton", "wait 5", "click DestroyToggle");
			PointAt(host, 5, 2);
			TestHost.Run(host, "press 0", "release 0", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, level.GetLevelEnded);
			Assert.Equal(3, level.GetMouseList().Count(m => m.HasFinishedLevel()));

			TestHost.Until(host, () => host.Screen().Contains("button WinNext"));
			host.Execute("click WinNext");
			TestHost.Until(host, () => Application.loadedLevelName == "videoPlayer_ffmpeg");
			Assert.Equal(S_VideoManager.VideoType.OUTRO, videos.GetCurrentVideoType());
			// The level scene, and its brick manager with it, is unloaded while the outro plays.
			Assert.True(S_Brick_Manager.instance() == null);
			TestHost.Until(host, () => host.Screen().Contains("text \"The last experiment is over.\""), 300);
			TestHost.Run(host, "wait 2.5");
			Assert.Contains("text \"Thank you for playing MouseCraft!\"", host.Screen());

			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null);
			Assert.False(videos.GetIsPlayingMovie());
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_Video>());
			TestHost.Run(host, "frames 2");
			// Index 3 is lab 4.
			Assert.Equal(3, S_MapManager.instance().currentWorldIndex);
			Assert.True(S_SaveManager.instance.GetIfWorldCompletedInfo(3));
			Assert.Contains("text \"Lab 4\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
