/*
 * Runs the game from its launcher to the main menu and checks each menu path: the loading into the
 * menu, the buttons' target scenes, options written to the settings file, custom level files, the
 * nag screen, tooltips, keyboard navigation and the encrypted save. A test that leaves the menu
 * scene starts a new host with Menu, sometimes in a home kept from an earlier run so that files
 * written there are read back. Inputs are script lines such as "click Name", "key Space", "wait
 * 0.5" or "mouse x y".
 */
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;

namespace MouseCraftTests
{
	public class MenuTests
	{
		/// <summary>
		/// This follows the same path as TestHost.ToMenu, but its last wait is 2.5 s instead of 3.5
		/// s; the nag test counts its waits from this point.
		/// </summary>
		static readonly string[] ToMenu = { "wait 1", "click Launch", "wait 2", "key Space", "wait 2.5" };

		// From the launcher through the logo to the main menu (the nag screen has just come in).
		static Host Menu(string home = null)
		{
			return TestHost.StartIn(home ?? TestHost.NewHome(), ToMenu);
		}

		/// <summary>
		/// Fails with the element's name when it is off screen, instead of the bare exception that
		/// Value throws on an empty Nullable.
		/// </summary>
		static Vector3 PointOf(string name)
		{
			Vector3? p = ScreenView.PointOf(name);
			Assert.True(p.HasValue, name + " is not on the screen");
			return p.Value;
		}

		/// <summary>
		/// Rounds both coordinates to whole numbers in the invariant culture; for example, (412.6,
		/// 230.2) gives "click 413 230".
		/// </summary>
		static string At(string command, Vector3 p)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", command, p.x, p.y);
		}

		/// <summary>
		/// The file is read from disk on each call, so every assertion sees the settings as last
		/// written.
		/// </summary>
		static string SettingsXml() { return File.ReadAllText(S_Settings.Instance.filePath); }

		[Fact]
		public void AfterTheLogoTheLoadingPanelBringsInTheMainMenuWithItsMusic()
		{
			// Only 1.2 s after the logo is skipped, the menu scene is loaded, but the loading
			// panel still covers it and no menu GUI exists yet.
			Host host = TestHost.Start("wait 1", "click Launch", "wait 2", "key Space", "wait 1.2");
			Assert.Equal("menu", Application.loadedLevelName);
			S_LevelLoader loader = S_LevelLoader.instance();
			Assert.True(loader.loadingPanel.gameObject.activeSelf);
			Assert.Null(S_GUICamera_MouseCraft.instance().menuGUIObject);

			// 1.3 s more makes 2.5 s, the last wait of ToMenu, by which time the panel is gone and
			// the menu is built.
			TestHost.Run(host, "wait 1.3");
			Assert.NotNull(S_GUICamera_MouseCraft.instance().menuGUIObject);
			Assert.False(loader.loadingPanel.gameObject.activeSelf);
			string screen = host.Screen();
			foreach (string label in new[] { "Campaign", "Level editor", "Custom levels", "Options", "Videos", "Quit" })
				Assert.Contains("text \"" + label + "\"", screen);
			Assert.True(AudioController.IsPlaying("MainTheme"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheMainMenuButtonsReachTheirTargets()
		{
			Host host = Menu();
			TestHost.Run(host, "click Campaign", "wait 1.5");
			Assert.Equal("mapa", Application.loadedLevelName);

			host = Menu();
			TestHost.Run(host, "click NewLevel", "wait 1.5");
			Assert.Equal("levelEditor", Application.loadedLevelName);
			Assert.Equal(15, S_Brick_Manager.instance().GetArrayWidth());

			host = Menu();
			// The side panels open inside the menu scene and close with their Back buttons, so one
			// host serves all of them.
			TestHost.Run(host, "click CustomLevels", "wait 0.5");
			Assert.Contains("button PlayLevel", host.Screen());
			TestHost.Run(host, "click CustomLevelsBack", "wait 0.5", "click Options", "wait 0.5");
			Assert.Contains("button SfxSlider", host.Screen());
			TestHost.Run(host, "click OptionsBack", "wait 0.5", "click Videos", "wait 0.5");
			Assert.Contains("button Video0", host.Screen());
			TestHost.Run(host, "click VideosBack", "wait 0.5");
			// A key set just before Quit must be gone afterwards, which shows that PlayerPrefs are
			// cleared on quitting.
			PlayerPrefs.SetInt("probe", 1);
			TestHost.Run(host, "click Quit");
			Assert.True(host.Quit);
			Assert.False(PlayerPrefs.HasKey("probe"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void OptionsSetTheVolumesAndTheTooltipsAndTutorials()
		{
			Host host = Menu();
			TestHost.Run(host, "click Options", "wait 0.5");
			Assert.Contains("button SfxSlider [0.60]", host.Screen());

			// a click on the slider a quarter of its travel right of the middle: 0.75
			UISlider sfx = S_MainMenu.instance().optionsPanel.GetComponent<S_OptionsController>().sfxVolumeSlider;
			float travel = sfx.width - 2f * sfx.stopKnobFromEdge;
			TestHost.Run(host, At("click", PointOf("SfxSlider") + new Vector3(travel * 0.25f, 0f, 0f)));
			// Likewise for music, 0.3 of the travel left of the middle: 0.5 − 0.3 = 0.2.
			TestHost.Run(host, At("click", PointOf("MusicSlider") - new Vector3(travel * 0.3f, 0f, 0f)));
			Assert.Equal(0.75f, AudioController.GetCategoryVolume("SFX"), 2);
			Assert.Equal(0.2f, AudioController.GetCategoryVolume("Music"), 2);
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(SettingsXml());
			Assert.Equal(0.75f, float.Parse(xml.GetElementsByTagName("sfxVolume")[0].InnerText), 2);
			Assert.Equal(0.2f, float.Parse(xml.GetElementsByTagName("musicVolume")[0].InnerText), 2);

			// Each click flips a setting that starts off, and the file is rewritten at once; the
			// second tutorials click turns it back to False.
			TestHost.Run(host, "click TooltipsToggle", "click TutorialsToggle");
			Assert.Contains("<tooltipsDisabled>True</tooltipsDisabled>", SettingsXml());
			Assert.Contains("<tutorialsDisabled>True</tutorialsDisabled>", SettingsXml());
			Assert.Contains("button TooltipsToggle [Off]", host.Screen());
			TestHost.Run(host, "click TutorialsToggle");
			Assert.Contains("<tutorialsDisabled>False</tutorialsDisabled>", SettingsXml());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CustomLevelsListTheLevelFilesToPlayOrEdit()
		{
			string home = TestHost.NewHome();
			Host host = Menu(home);
			TestHost.Run(host, "click CustomLevels", "wait 0.5");
			Assert.DoesNotContain("button level_", host.Screen());
			Assert.Empty(S_LevelLoader.instance().currentCustomLevelsNames);

			// Writes a level named alpha, with an 8×5 preview texture, directly through the file
			// creator.
			S_MclFileCreator.SaveLevelData("<level mode=\"puzzle\" labnumber=\"2\"><levelElements><width value=\"15\" /><reel x=\"10\" y=\"1\" /><cheese x=\"2\" y=\"1\" /><mice number=\"3\" /></levelElements><puzzle><destroyTimes value=\"0\" /></puzzle></level>", new Texture2D(8, 5), "alpha");
			// Closing and reopening the panel lists the files again, now including alpha with its
			// 8-pixel-wide preview.
			TestHost.Run(host, "click CustomLevelsBack", "wait 0.5", "click CustomLevels", "wait 0.5");
			string screen = host.Screen();
			Assert.Contains("text \"alpha\"", screen);
			Assert.Contains("button level_alpha", screen);
			S_LevelItem item = GameObject.Find("level_alpha").GetComponent<S_LevelItem>();
			Assert.Equal(8, item.previewRenderer.material.mainTexture.width);

			TestHost.Run(host, "click level_alpha", "wait 1.5");
			// A custom level plays in universalLevel2, whereas the campaign cogs load
			// universalLevel1.
			Assert.Equal("universalLevel2", Application.loadedLevelName);
			Assert.Equal("alpha", S_LevelLoader.instance().currentLevelName);
			Assert.Contains("<cheese x=\"2\"", S_LevelLoader.instance().currentLevelToLoadXmlString);

			// A new host in the same home finds the file, and EditLevel opens it in the editor as
			// an existing level.
			host = Menu(home);
			TestHost.Run(host, "click CustomLevels", "wait 0.5", "click EditLevel", "wait 1.5");
			Assert.Equal("levelEditor", Application.loadedLevelName);
			Assert.Equal("alpha", S_LevelLoader.instance().currentLevelName);
			Assert.False(S_LevelLoader.instance().creatingNewLevel);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheNagScreenOpensTheLinkOrSaysGoodbye()
		{
			Host host = Menu();
			// 1.2 s after ToMenu the nag text is shown but NagGet is not yet offered; it is
			// clickable 2.5 s later.
			TestHost.Run(host, "wait 1.2");
			Assert.Contains("text \"Enjoying the mice? Get the full MouseCraft!\"", host.Screen());
			Assert.DoesNotContain("button NagGet", host.Screen());
			TestHost.Run(host, "wait 2.5", "click NagGet", "wait 0.5");
			// NagGet records its address as opened and removes the nag screen object.
			Assert.Contains(Scenes.MenuPrefab.NagUrl, Engine.OpenedUrls);
			Assert.Null(Object.FindObjectOfType<S_NagScreen>());
			Assert.DoesNotContain("MouseCraft!", host.Screen());

			host = Menu();
			// 3.7 s equals 1.2 + 2.5, so NagDontGet is reachable; it swaps in the goodbye text,
			// and 2.5 s later the screen is gone without any address opened.
			TestHost.Run(host, "wait 3.7", "click NagDontGet", "wait 0.7");
			Assert.Contains("text \"No problem. Have fun with the mice!\"", host.Screen());
			Assert.DoesNotContain("button NagDontGet", host.Screen());
			TestHost.Run(host, "wait 2.5");
			Assert.Null(Object.FindObjectOfType<S_NagScreen>());
			Assert.Empty(Engine.OpenedUrls);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void HoveringAControlShowsItsTooltipUnlessTooltipsAreOff()
		{
			const string tip = "text \"Play the labs of the campaign.\"";
			Host host = Menu();
			Vector3 campaign = PointOf("Campaign");
			// The tooltip is delayed: it is absent 0.1 s into the hover, present at 0.4 s, and
			// gone within 0.1 s of moving away.
			TestHost.Run(host, At("mouse", campaign), "wait 0.1");
			Assert.DoesNotContain(tip, host.Screen());
			TestHost.Run(host, "wait 0.3");
			Assert.Contains(tip, host.Screen());
			TestHost.Run(host, "mouse 100 100", "wait 0.1");
			Assert.DoesNotContain(tip, host.Screen());

			// With tooltips turned off in the options, the same 0.5 s hover shows nothing.
			TestHost.Run(host, "click Options", "wait 0.5", "click TooltipsToggle", "click OptionsBack", "wait 0.5", At("mouse", campaign), "wait 0.5");
			Assert.DoesNotContain(tip, host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ArrowKeysMoveTheCursorAndReturnPressesTheElement()
		{
			Host host = Menu();
			// Three presses land the cursor on Options, compared with the element's position to
			// one decimal place.
			TestHost.Run(host, "key DownArrow", "key DownArrow", "key DownArrow", "wait 0.3");
			S_CursorManager cursor = Object.FindObjectOfType<S_CursorManager>();
			Vector3 at = cursor.cursorObjects[(int)S_CursorManager.CursorType.NORMAL].transform.position;
			Transform options = GameObject.Find("Options").transform;
			Assert.Equal(options.position.x, at.x, 1);
			Assert.Equal(options.position.y, at.y, 1);

			TestHost.Run(host, "key Return", "wait 0.5");
			Assert.Contains("button SfxSlider [0.60]", host.Screen());
			TestHost.Run(host, "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "wait 0.3", "key Return", "wait 0.5");
			Assert.Contains("button Campaign", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheSaveFileIsMadeEncryptedAndReadBack()
		{
			string home = TestHost.NewHome();
			Host host = Menu(home);
			string path = S_Settings.Instance.GetSaveGamePath();
			XmlDocument file = new XmlDocument();
			file.Load(path);
			Assert.Equal("save", file.DocumentElement.Name);
			// The root element holds only ciphertext; decrypted, it is the save as XML, here
			// version 4 with no completed levels.
			string inner = Decrypt(file.DocumentElement.InnerText);
			Assert.Contains("<version versionNumber=\"4\" />", inner);
			Assert.Contains("<LEVELS_COMPLETED count=\"0\" />", inner);

			// lab 1 level 4 finished: the cut-scene of the videos unlocks on the next start
			S_SaveManager.instance.levelInfoList.Add(new LevelInfo { worldNumber = 0, levelNumber = 3, animaCollected = 2, miceSurvived = 3, maximumAmountOfAnima = 2 });
			S_SaveManager.instance.SaveGameToXml();

			host = Menu(home);
			LevelInfo level = S_SaveManager.instance.GetLevelInfo(0, 3);
			Assert.NotNull(level);
			Assert.Equal(2, level.animaCollected);
			TestHost.Run(host, "click Videos", "wait 0.5");
			// After the reload, video button 2 has its play method, while button 3 has an empty
			// one.
			Assert.Equal("PlayVideo2", S_MainMenu.instance().videosPanel.GetComponent<S_VideoView>().videoButtons[2].methodToInvoke);
			Assert.Equal("", S_MainMenu.instance().videosPanel.GetComponent<S_VideoView>().videoButtons[3].methodToInvoke);
			Assert.Empty(Engine.Exceptions);
		}

		// save.xml's root text: AES, ECB, PKCS7, the game's key, in base64
		static string Decrypt(string base64)
		{
			// DecryptEcb takes the mode and padding per call, so no IV is set; the key is the
			// UTF-8 bytes of the string, and the padding is removed before the bytes are read as
			// UTF-8 text.
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
				byte[] data = System.Convert.FromBase64String(base64);
				return Encoding.UTF8.GetString(aes.DecryptEcb(data, PaddingMode.PKCS7));
			}
		}
	}
}
