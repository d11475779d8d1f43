using System;
using System.Globalization;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;

namespace MouseCraftTests
{
	public class VideoTests
	{

		static void Won(S_SaveManager save, int lab, int level)
		{
			save.AddLevelInfoToList(new LevelInfo { worldNumber = lab, levelNumber = level, animaCollected = 2, miceSurvived = 3, maximumAmountOfAnima = 3 });
		}

		[Fact]
		public void TheGalleryPlaysAnUnlockedVideoWithItsSubtitlesInTheCurrentLanguageAndReturnsToTheMenu()
		{
			string home = TestHost.NewHome();
			TestHost.StartIn(home, TestHost.ToMenu);
			Won(S_SaveManager.instance, 0, 3);
			S_SaveManager.instance.SaveGameToXml();

			Host host = TestHost.StartIn(home, "wait 1", "click LanguagesRight", "click Launch", "wait 2", "key Space", "wait 3.5", "click Videos", "wait 1");
			string screen = host.Screen();
			Assert.Contains("text \"Kamień animy\"", screen);
			Assert.Single(screen.Split('\n'), l => l.StartsWith("text \"Zablokowany\""));

			TestHost.Run(host, "click Video2", "wait 2.5");
			Assert.Equal("videoPlayer_ffmpeg", Application.loadedLevelName);
			Assert.Equal(S_VideoManager.VideoType.CUTSCENE, S_VideoManager.instance().GetCurrentVideoType());
			Assert.Contains("text \"Kamień animy! Świeci dziwną mocą.\"", host.Screen());
			TestHost.Run(host, "wait 1.5");
			Assert.Contains("text \"Zbieraj kamienie animy: otwierają nowe laboratoria.\"", host.Screen());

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
			S_Settings.Instance.useFFmpegVideos = false;
			TestHost.Run(host, TestHost.ToMenu.Skip(1).Concat(new[] { "click Videos", "wait 1", "click Video1", "wait 2.5" }).ToArray());
			Assert.Equal("videoPlayer", Application.loadedLevelName);
			Assert.Contains("text \"Build paths of bricks and lead the mice to the cheese.\"", host.Screen());

			TestHost.Run(host, "click 960 540");
			Assert.True(AudioController.IsPlaying("ToggleOff"));
			Assert.DoesNotContain("text \"Build paths", host.Screen());
			// the 6 s video would still be playing
			TestHost.Run(host, "wait 3");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.Contains("button Video1", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		// The new-world video after the lab-completed sequence, back to the map; then, in a level, the anima presenter's
		// cut-scene over the level (its call) and the outro after the last level of lab 4 (the next level after it).
		[Fact]
		public void TheCutScenesPlayWhereTheCodePlaysThemAndReturnWhereItSendsThem()
		{
			string home = TestHost.NewHome();
			TestHost.StartIn(home, TestHost.ToMenu);
			for (int i = 0; i < 20; i++) Won(S_SaveManager.instance, 0, i);
			S_SaveManager.instance.SaveGameToXml();
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click Campaign", "wait 3" }).ToArray());
			S_VideoManager videos = S_VideoManager.instance();

			TestHost.Until(host, () => Application.loadedLevelName == "videoPlayer_ffmpeg");
			Assert.Equal(S_VideoManager.VideoType.NEW_WORLD, videos.GetCurrentVideoType());
			TestHost.Run(host, "wait 1");
			Assert.Contains("text \"A new lab is open!\"", host.Screen());
			// the map destroys the video it kept and shows the new lab's first cog
			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null && !videos.GetIsPlayingMovie());
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_Video>());
			Assert.Equal(1, S_MapManager.instance().currentWorldIndex);
			TestHost.Until(host, () => host.Screen().Contains("button CogNew(Clone)"));

			TestHost.Run(host, "click PreviousWorld", "wait 1");
			S_Settings.Instance.ChangeTutorialsDisabled();	// level 1 without its guided start, which hides the tools
			S_Cog cog = UnityEngine.Object.FindObjectsOfType<S_Cog>().Single(c => c.GetWorldNumber() == 0 && c.GetLevelNumber() == 0);
			Vector3 p = ScreenView.Clickables().Single(pair => pair.Key.transform == cog.transform).Value;
			host.Execute(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
			TestHost.Until(host, () => S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded());
			S_Brick_Manager level = S_Brick_Manager.instance();

			videos.PlayVideoOnSameScene(S_VideoManager.VideoType.CUTSCENE);
			TestHost.Run(host, "wait 1.2");
			Assert.True(videos.GetIsPlayingMovie());
			string screen = host.Screen();
			Assert.Contains("text \"An anima stone! It glows with a strange power.\"", screen);
			Assert.Contains("button PlayButton", screen);
			TestHost.Until(host, () => !videos.GetIsPlayingMovie());
			TestHost.Run(host, "frames 1");
			Assert.True(level == S_Brick_Manager.instance());
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_Video>());
			Assert.Equal(CameraClearFlags.Depth, S_GUICamera_MouseCraft.instance().orthoCamera.clearFlags);

			level.worldNumber = 3;
			level.levelNumber = 19;
			Scenes.Kit.Set(level, "levelEnded", true);
			level.SendMessage("LoadNextLevel");
			TestHost.Until(host, () => videos.GetCurrentVideoType() == S_VideoManager.VideoType.OUTRO && UnityEngine.Object.FindObjectOfType<S_Video>() != null);
			Assert.True(S_Brick_Manager.instance() == null);
			TestHost.Run(host, "wait 1");
			Assert.Contains("text \"The last experiment is over.\"", host.Screen());
			TestHost.Until(host, () => Application.loadedLevelName == "mapa" && S_MapManager.instance() != null);
			Assert.False(videos.GetIsPlayingMovie());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
