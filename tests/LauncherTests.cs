/*
 * Drives the launcher through TestHost script commands and checks both what it shows and the
 * settings XML it writes. Each test starts a host, either in a new home or in a prepared one, and
 * runs commands such as wait, click, key and frames. It then reads the screen text from
 * Host.Screen() and the file at S_Settings.Instance.filePath. A home passed to StartIn a second
 * time still holds the file written by the first start, so the second start shows the saved
 * choices.
 */
using System.IO;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;

namespace MouseCraftTests
{
	public class LauncherTests
	{
		[Fact]
		public void FirstStartShowsTheDefaultsAndWritesTheSettingsFile()
		{
			// A new home has no settings file, so one second in, the launcher shows its defaults
			// and has already written them out; the Medium quality shown is saved as 1.
			Host host = TestHost.Start("wait 1");
			string screen = host.Screen();
			Assert.Contains("text \"English\"", screen);
			Assert.Contains("text \"1920 x 1080\"", screen);
			Assert.Contains("text \"Fullscreen\"", screen);
			Assert.Contains("text \"Medium quality\"", screen);
			// The file is read straight after the start, before any Launch, so the launcher writes
			// it when it first starts.
			string xml = File.ReadAllText(S_Settings.Instance.filePath);
			Assert.Contains("<quality>1</quality>", xml);
			Assert.Contains("<languageKey>eng</languageKey>", xml);
		}

		[Fact]
		public void SettingsTheLauncherCannotUseFallBackToTheDefaults()
		{
			string home = TestHost.NewHome();
			// Every value is outside what the launcher offers: an unknown language key, quality 9,
			// a screen mode that is neither option and a 123 x 45 resolution. Each one must come
			// back as its default.
			File.WriteAllText(Path.Combine(home, "Documents") + "\\MiriZa\\MouseCraft\\settings.xml",
				"<?xml version=\"1.0\"?><settings><languageKey>xx</languageKey><quality>9</quality><screenMode>maybe</screenMode><resolution width=\"123\" height=\"45\" /></settings>");
			Host host = TestHost.StartIn(home, "wait 1");
			string screen = host.Screen();
			Assert.Contains("text \"English\"", screen);
			Assert.Contains("text \"Medium quality\"", screen);
			Assert.Contains("text \"1920 x 1080\"", screen);
			Assert.Contains("text \"Fullscreen\"", screen);
		}

		[Fact]
		public void ArrowsChangeTheSettingsAndTheLanguageRelabelsEveryLabel()
		{
			// LanguagesRight goes from English to Polish, ResolutionsLeft from 1920 x 1080 down to
			// 1600 x 900, and ScreenRight from Fullscreen to windowed. The Polish captions show
			// that every label is relabelled, not just the language name.
			Host host = TestHost.Start("wait 1", "click LanguagesRight", "click ResolutionsLeft", "click ScreenRight");
			string screen = host.Screen();
			Assert.Contains("text \"Polski\"", screen);
			Assert.Contains("text \"Rozdzielczość\"", screen);
			Assert.Contains("text \"Uruchom\"", screen);
			Assert.Contains("text \"1600 x 900\"", screen);
			Assert.Contains("text \"W oknie\"", screen);
			// An arrow is hidden at the end of its list: Polish is the last language and windowed
			// the last screen mode, so only their left arrows remain.
			Assert.DoesNotContain("button LanguagesRight", screen);
			Assert.DoesNotContain("button ScreenRight", screen);
			Assert.Contains("button ScreenLeft", screen);

			// EffectsLeft turns effects off, which moves the quality to Custom; LanguagesLeft goes
			// back to English so the labels can be matched.
			TestHost.Run(host, "click EffectsLeft", "click LanguagesLeft");
			screen = host.Screen();
			Assert.Contains("text \"Effects: off\"", screen);
			Assert.Contains("text \"Custom quality\"", screen);
			// Custom reached by the effects arrow keeps the values shown for Medium
			Assert.Equal(0, QualitySettings.antiAliasing);
			Assert.Equal(1, QualitySettings.masterTextureLimit);
		}

		[Fact]
		public void LaunchSavesTheChoicesAndTheNextStartShowsThem()
		{
			string home = TestHost.NewHome();
			// Resolution down to 1600 x 900, anti-aliasing up a step and effects off, then Launch.
			// Two frames let the logo scene and the new screen size take effect.
			Host host = TestHost.StartIn(home, "wait 1", "click ResolutionsLeft", "click AARight", "click EffectsLeft", "click Launch", "frames 2");
			Assert.Equal("logo", Application.loadedLevelName);
			Assert.Equal(3, QualitySettings.GetQualityLevel());
			Assert.Equal(1600, UnityEngine.Screen.width);
			string xml = File.ReadAllText(S_Settings.Instance.filePath);
			Assert.Contains("<quality>3</quality>", xml);
			Assert.Contains("<effects>False</effects>", xml);
			Assert.Contains("<resolution width=\"1600\" height=\"900\" />", xml);

			// A second start in the same home takes every value from the saved file, including the
			// anti-aliasing level read back from QualitySettings.
			host = TestHost.StartIn(home, "wait 1");
			string screen = host.Screen();
			Assert.Contains("text \"1600 x 900\"", screen);
			Assert.Contains("text \"Custom quality\"", screen);
			Assert.Contains("text \"Effects: off\"", screen);
			Assert.Contains("text \"Anti-aliasing: " + QualitySettings.antiAliasing + "x\"", screen);

			// Custom reached by the quality arrow keeps the values shown for High
			home = TestHost.NewHome();
			// Two QualityRight steps from Medium reach Custom; 4x anti-aliasing must then be saved
			// on Launch and shown again on the next start.
			host = TestHost.StartIn(home, "wait 1", "click QualityRight", "click QualityRight");
			Assert.Contains("text \"Anti-aliasing: 4x\"", host.Screen());
			TestHost.Run(host, "click Launch", "frames 2");
			Assert.Contains("<antiAliasing>4</antiAliasing>", File.ReadAllText(S_Settings.Instance.filePath));
			host = TestHost.StartIn(home, "wait 1");
			Assert.Contains("text \"Anti-aliasing: 4x\"", host.Screen());
		}

		[Fact]
		public void TheLogoPlaysAndLoadsTheMenu()
		{
			// Two seconds after Launch the logo is on screen with its sound; four more seconds
			// carry it to the menu scene with no input.
			Host host = TestHost.Start("wait 1", "click Launch", "wait 2");
			Assert.Contains("text \"MiriZa\"", host.Screen());
			Assert.True(AudioController.IsPlaying("MiriZa"));
			TestHost.Run(host, "wait 4");
			Assert.Equal("menu", Application.loadedLevelName);
		}

		[Fact]
		public void AnyKeySkipsTheLogo()
		{
			Host host = TestHost.Start("wait 1", "click Launch", "wait 2");
			Assert.Equal("logo", Application.loadedLevelName);
			// Space moves to the menu within 1.2 seconds, sooner than the logo takes on its own.
			TestHost.Run(host, "key Space", "wait 1.2");
			Assert.Equal("menu", Application.loadedLevelName);
		}
	}
}
