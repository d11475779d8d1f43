/*
 * Drives the game's level editor through the test host as a player would: each test starts from
 * the main menu in a fresh home, builds a level with pointer commands on grid cells, and checks
 * the result against the editor's state, the saved files and the text of the screen. Cell turns a
 * grid index into a pointer command through the editor's brick camera, so it needs the editor
 * scene loaded first, which NewLevel and UntilEditor wait for. Tool, Brick and PlayableLevel chain
 * those commands. Level renders the editor's grid, puzzle list and settings as one string, so a
 * whole level can be compared before and after play, save or reload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;

namespace MouseCraftTests
{
	public class EditorTests
	{
		// The main menu's "Level editor": a new level, once the editor has started.
		static Host NewLevel(string home)
		{
			Host host = TestHost.StartIn(home, TestHost.ToMenu.Concat(new[] { "click NewLevel" }).ToArray());
			UntilEditor(host);
			return host;
		}

		static void UntilEditor(Host host)
		{
			// The test waits for the editor scene, its singleton and that singleton's tile ghost
			// to be set before it uses any helper that reads Manager or Editor.
			TestHost.Until(host, () => Application.loadedLevelName == "levelEditor" && S_LevelEditor.instance() != null && S_LevelEditor.instance().tileGhostScript != null);
			TestHost.Run(host, "wait 0.5");
		}

		static void UntilLevel(Host host, string scene)
		{
			// Used after the editor or the custom-levels list starts a level; the scene name
			// carries the lab, as in universalLevel2 for lab 2.
			TestHost.Until(host, () => Application.loadedLevelName == scene && S_Brick_Manager.instance() != null && S_Brick_Manager.instance().GetLevelLoaded());
		}

		static S_Brick_ManagerEditor Manager { get { return S_Brick_ManagerEditor.instance(); } }
		static S_LevelEditor Editor { get { return S_LevelEditor.instance(); } }
		/// <summary>
		/// The folder where the editor writes level_&lt;name&gt;.mcl files; the tests expect it to
		/// be empty in a new home.
		/// </summary>
		static string LevelsDir { get { return S_Settings.Instance.GetLevelEditorPath(); } }

		// The pointer over a cell of the grid.
		static string Cell(int x, int y)
		{
			// The cell's world position is projected to screen pixels and rounded to whole numbers
			// with the invariant culture, so the command text does not depend on locale; a point
			// at (412.6, 230.2) gives "mouse 413 230".
			Vector3 p = Manager.GetBrickCamera().WorldToScreenPoint(Manager.CalculateBrickPosition(new Vector2(x, y)));
			return string.Format(CultureInfo.InvariantCulture, "mouse {0:0} {1:0}", p.x, p.y);
		}

		static void ClickCell(Host host, int x, int y, int button = 0)
		{
			// Press and release come with no frames between them; in these tests button 1 on a
			// wall cell empties that cell, as the expected grids show.
			TestHost.Run(host, Cell(x, y), "press " + button, "release " + button);
		}

		// A tool button, then a click on each cell.
		static void Tool(Host host, string tool, params int[] cells)
		{
			// A click on a tool button toggles the tool, and the tests click the same button again
			// to turn it off.
			TestHost.Run(host, "click " + tool);
			// Cells come as x, y pairs; with an odd count, cells[i + 1] runs past the end and
			// throws.
			for (int i = 0; i < cells.Length; i += 2) ClickCell(host, cells[i], cells[i + 1]);
		}

		// A brick of that shape button and kind from the kind menu, carried to a cell and dropped there.
		static void Brick(Host host, string shape, string kind, int x, int y)
		{
			// The shape button opens the kind menu, and the frames between steps let each menu and
			// the pointer move take effect before the next step.
			TestHost.Run(host, "click " + shape, "frames 2", "click " + kind, "frames 3", Cell(x, y), "frames 2", "press 0", "release 0", "frames 3");
		}

		// Walls along the bottom (dragged), the cheese on them at (2, 1) and the reel at (10, 1): a level that can be played.
		static void PlayableLevel(Host host)
		{
			// With the button held, moving the pointer through each column paints the whole bottom
			// row; the width is read from the manager, so a changed width is filled too.
			TestHost.Run(host, "click StaticTool", Cell(0, 0), "press 0");
			// At the default width of 15 this gives 15 walls, the count the save test finds in the
			// file.
			for (int x = 1; x < Manager.GetArrayWidth(); x++) TestHost.Run(host, Cell(x, 0));
			TestHost.Run(host, "release 0", "click StaticTool");
			// In Level the cheese shows on (2, 1) and (3, 1), and the reel shows on columns 9 to
			// 11 of rows 1 and 2.
			TestHost.Run(host, "click CheeseTool", "frames 2", Cell(2, 1), "frames 2", "press 0", "release 0");
			TestHost.Run(host, "click ReelTool", "frames 2", Cell(10, 1), "frames 2", "press 0", "release 0");
		}

		// The level name field holds the level's name: erase it and type another.
		static void TypeName(Host host, string name)
		{
			// One Backspace for each character of the current text; with an empty name nothing is
			// typed, which leaves the field empty.
			for (int i = Editor.levelNameTextField.text.Length; i > 0; i--) TestHost.Run(host, "key Backspace");
			if (name.Length > 0) TestHost.Run(host, "type " + name);
		}

		// The level as the editor holds it, top row first: # wall, B brick, C cheese, R reel, * anima, r rat, d destroy
		// token, ~ water, a acid, . nothing; then the puzzle list, the destroy count, the lab and the width.
		static string Level()
		{
			// Each cell takes the first symbol that matches, in this order: element, cheese, reel,
			// anima, rat, destroy token, liquid. The cheese covers c.x and c.x + 1 on row c.y, and
			// the reel covers three columns around r.x on rows r.y and r.y + 1.
			S_Brick_ManagerEditor m = Manager;
			StringBuilder sb = new StringBuilder();
			for (int y = m.GetArrayHeight() - 1; y >= 0; y--)
			{
				for (int x = 0; x < m.GetArrayWidth(); x++)
				{
					Vector2 i = new Vector2(x, y);
					S_ArrayElement e = m.GetArrayIndex(i);
					S_LiquidElement l = m.liquidElements[x, y];
					Vector2 c = m.currentCheesePosition, r = m.currentReelPosition;
					sb.Append(e != null ? (e.elementType == S_ArrayElement.Type.STATIC_ELEMENT ? '#' : 'B')
						: m.cheeseEditorScript != null && y == c.y && (x == c.x || x == c.x + 1) ? 'C'
						: m.reelEditorScript != null && (y == r.y || y == r.y + 1) && Math.Abs(x - r.x) <= 1 ? 'R'
						: m.GetStarFromIndex(i) != null ? '*' : m.GetRatFromIndex(i) != null ? 'r' : m.GetDestroyFromIndex(i) != null ? 'd'
						: l != null ? (l.elementType == S_ArrayElement.Type.WATER_ELEMENT ? '~' : 'a') : '.');
				}
				sb.Append('\n');
			}
			// Each puzzle item is written as shape, type and quantity; an empty list leaves
			// "puzzle " followed by " destroys", which gives the double space the clear-all test
			// expects.
			sb.Append("puzzle " + string.Join(",", Editor.bricksPuzzle.Select(b => b.shape + " " + b.type + " x" + b.quantity)));
			sb.Append(" destroys " + m.currentDestroyTimes + " lab " + m.LabNumber + " width " + m.GetArrayWidth());
			return sb.ToString();
		}

		/// <summary>
		/// The trailing newline matches the '\n' that Level adds after its last row.
		/// </summary>
		static string Rows(params string[] rows) { return string.Join("\n", rows) + "\n"; }

		[Fact]
		public void ANewLevelTakesWallsLiquidsCheeseReelTokensBricksAndItsPuzzleList()
		{
			Host host = NewLevel(TestHost.NewHome());
			// Two steps up and one down leave a net step of one, which gives width 16; two
			// DestroyPlus clicks give a destroy count of 2.
			TestHost.Run(host, "click WidthPlus", "click WidthPlus", "click WidthMinus", "click DestroyPlus", "click DestroyPlus");
			PlayableLevel(host);
			// Right clicks remove the walls at (15, 0) and (7, 0), which makes room for the water
			// and acid placed further down.
			ClickCell(host, 15, 0, 1);
			ClickCell(host, 7, 0, 1);
			Tool(host, "StaticTool", 5, 1);
			TestHost.Run(host, "click StaticTool");
			// With no tool on, a click on the cheese picks it up and puts the editor in MOVE; the
			// next click drops it one cell to the right, so the cheese covers columns 3 and 4.
			ClickCell(host, 2, 1);
			Assert.Equal(S_LevelEditor.EditorStatus.MOVE, Editor.currentEditorStatus);
			TestHost.Run(host, Cell(3, 1), "frames 2", "press 0", "release 0");
			Tool(host, "WaterTool", 15, 0);
			Tool(host, "AcidTool", 7, 0);
			// (1, 5) is clicked twice and still holds one stone; (3, 0) is a wall, and no stone
			// appears there.
			Tool(host, "AnimaTool", 1, 5, 1, 5, 3, 0);
			// (6, 0) is also a wall, so no rat is placed there, which the test checks below.
			Tool(host, "RatTool", 2, 5, 2, 5, 6, 0);
			Tool(host, "DestroyTool", 4, 6, 4, 6);
			TestHost.Run(host, "click DestroyTool");
			Assert.Null(Manager.GetRatFromIndex(new Vector2(6, 0)));
			// Dropped at row 5, the brick ends on rows 1 and 2, resting on the walls.
			Brick(host, "BrickB", "NormalType", 13, 5);
			// Row 11 lies above the ten rows of the grid; this brick shows in no cell and appears
			// as puzzle item 0. Two Plus clicks and one Minus leave its quantity at 2.
			Brick(host, "BrickA", "NormalType", 7, 11);
			TestHost.Run(host, "click PuzzleItem0", "frames 2", "click Plus", "click Plus", "click Minus", "frames 2");
			TestHost.Run(host, "click LabTool", "wait 0.5", "click Lab3", "wait 1.5");

			Assert.Equal(Rows(
				"................",
				"................",
				"................",
				"....d...........",
				".*r.............",
				"................",
				"................",
				".........RRR.BB.",
				"...CC#...RRR.BB.",
				"#######a#######~") + "puzzle 0 NORMAL x2 destroys 2 lab 3 width 16", Level());
			string screen = host.Screen();
			Assert.Contains("text \"16\"", screen);
			Assert.Contains("button PuzzleItem0", screen);
			Assert.Equal("2", Editor.listItems[0].quantityText.text);
			Assert.Contains("button StaticTool [Off]", screen);
			Assert.Equal(S_LevelEditor.EditorStatus.INTERACT, Editor.currentEditorStatus);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<S_TileGhost>());
			// a cell clicked twice holds one token; narrower, the brick beyond the new width goes
			Assert.Single(UnityEngine.Object.FindObjectsOfType<S_StarEditor>());
			Assert.Single(UnityEngine.Object.FindObjectsOfType<S_RatEditor>());
			Assert.Single(UnityEngine.Object.FindObjectsOfType<S_DestroyEditor>());
			// The second brick counts as active; the WidthMinus click below removes it, and the
			// first brick stays.
			Brick(host, "BrickB", "NormalType", 14, 5);
			Assert.Equal(2, Manager.GetActiveBrickArray().Count);
			TestHost.Run(host, "click WidthMinus");
			Assert.Single(Manager.GetActiveBrickArray());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void SavingNeedsANameWritesTheLevelFileAndAsksBeforeOverwriting()
		{
			string home = TestHost.NewHome();
			Host host = NewLevel(home);
			PlayableLevel(host);
			// The save window opens with "new level" in the name field.
			TestHost.Run(host, "click SaveButton", "wait 0.5");
			Assert.Contains("button LevelNameField \"new level\"", host.Screen());
			TypeName(host, "");
			// With an empty name, the save stops at a warning and writes no file.
			TestHost.Run(host, "click SaveWindowSave", "wait 0.5");
			Assert.Contains("text \"Give the level a name first.\"", host.Screen());
			Assert.Empty(Directory.GetFiles(LevelsDir));
			TestHost.Run(host, "click WarningsWindowOK", "wait 0.5");
			TypeName(host, "first");
			// Return in the name field saves the same way the window's save button does.
			TestHost.Run(host, "key Return", "wait 1");

			string file = Path.Combine(LevelsDir, "level_first.mcl");
			Assert.Equal(new[] { file }, Directory.GetFiles(LevelsDir));
			XmlDocument mcl = new XmlDocument();
			mcl.Load(file);
			Assert.Equal("first", mcl.SelectSingleNode("/mcl/name").InnerText);
			XmlDocument level = new XmlDocument();
			// The .mcl file holds the level's XML as the text of its levelXml node, so that text
			// is parsed as a second document.
			level.LoadXml(mcl.SelectSingleNode("/mcl/levelXml").InnerText);
			Assert.Equal("2", level.SelectSingleNode("/level/levelElements/cheese/@x").Value);
			Assert.Equal(15, level.SelectNodes("/level/levelElements/solidElements/solidElement").Count);
			Texture2D thumbnail = S_MclFileCreator.GetImageFromLevelName("first");
			Assert.Equal(new[] { 550, 350 }, new[] { thumbnail.width, thumbnail.height });
			Assert.DoesNotContain("SaveWindowSave", host.Screen());

			// Another level: saved under a new name, then under the existing one, which the editor asks about first
			host = NewLevel(home);
			// The first file's text is kept so the test can show that the overwrite question alone
			// changes nothing.
			string saved = File.ReadAllText(file);
			TestHost.Run(host, "click SaveButton", "wait 0.5");
			TypeName(host, "second");
			TestHost.Run(host, "click SaveWindowSave", "wait 1", "click SaveButton", "wait 0.5");
			Assert.True(File.Exists(Path.Combine(LevelsDir, "level_second.mcl")));
			TypeName(host, "first");
			TestHost.Run(host, "key Return", "wait 0.5");
			Assert.Contains("text \"A level with this name exists. Overwrite it?\"", host.Screen());
			Assert.Equal(saved, File.ReadAllText(file));
			TestHost.Run(host, "click OverwriteWindowCancel", "wait 0.5");
			TypeName(host, "first");
			TestHost.Run(host, "click SaveWindowSave", "wait 0.5", "click OverwriteWindowOK", "wait 1");
			// Overwritten with the new, empty level, the file no longer has a cheese element.
			Assert.DoesNotContain("<cheese", S_MclFileCreator.GetXmlTextFromLevelName("first"));
			TestHost.Run(host, "click SaveButton", "wait 0.5");
			// Saving again under "second", a name already on disk, brings the question up again.
			TypeName(host, "second");
			TestHost.Run(host, "key Return", "wait 0.5");
			Assert.Contains("text \"A level with this name exists. Overwrite it?\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TestPlayWarnsOfAnInvalidLevelAndPlaysAValidOneThenReturnsToIt()
		{
			Host host = NewLevel(TestHost.NewHome());
			TestHost.Run(host, "click PlayButton", "wait 0.5");
			Assert.Contains("text \"Place the cheese on the level.\\n\"", host.Screen());
			TestHost.Run(host, "click WarningsWindowOK", "wait 0.5");
			// A cheese at (2, 4) stands in the air, so test play refuses the level with a
			// different warning.
			TestHost.Run(host, "click CheeseTool", "frames 2", Cell(2, 4), "frames 2", "press 0", "release 0", "click PlayButton", "wait 0.5");
			Assert.Contains("text \"The cheese has to stand on tiles.\\n\"", host.Screen());
			TestHost.Run(host, "click WarningsWindowOK", "wait 0.5", "click ClearAllButton", "wait 0.5", "click ClearAllWindowOK", "wait 0.5");
			PlayableLevel(host);
			Tool(host, "AnimaTool", 5, 8, 6, 3);
			TestHost.Run(host, "click AnimaTool", "click LabTool", "wait 0.5", "click Lab2", "wait 1");
			string before = Level();

			// A valid level is saved as "new level" and played in the scene of its lab, lab 2.
			TestHost.Run(host, "click PlayButton");
			UntilLevel(host, "universalLevel2");
			Assert.True(File.Exists(Path.Combine(LevelsDir, "level_new level.mcl")));
			Assert.True(S_LevelLoader.instance().playingFromEditor);
			Assert.Equal(new Vector2(2, 1), S_Cheese.instance().GetArrayIndex());
			// the anima stones by distance to the reel less distance to the cheese: (6, 3) 0, then (5, 8) 0.99
			Assert.Equal(new Vector2(6, 3), S_Brick_Manager.instance().GetStarList()[0].GetArrayIndex());
			TestHost.Run(host, "click PauseToggle", "wait 0.5");
			// A level played from the editor offers a return to the editor in place of the menu.
			Assert.Contains("text \"Return to editor\"", host.Screen());
			TestHost.Run(host, "click QuitToMenu");
			UntilEditor(host);
			// The editor comes back with the same grid, puzzle list and settings as before the
			// play.
			Assert.Equal(before, Level());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheCustomLevelsListShowsTheSavedLevelWhichPlaysAndOpensInTheEditorAgain()
		{
			Host host = NewLevel(TestHost.NewHome());
			TestHost.Run(host, "click WidthPlus", "click DestroyPlus");
			PlayableLevel(host);
			ClickCell(host, 15, 0, 1);
			Tool(host, "WaterTool", 15, 0);
			Tool(host, "AnimaTool", 1, 5);
			Tool(host, "RatTool", 2, 5);
			Tool(host, "DestroyTool", 4, 6);
			TestHost.Run(host, "click DestroyTool");
			Brick(host, "BrickB", "NormalType", 13, 5);
			Brick(host, "BrickG", "NormalType", 7, 11);
			TestHost.Run(host, "click LabTool", "wait 0.5", "click Lab4", "wait 1");
			string before = Level();
			TestHost.Run(host, "click SaveButton", "wait 0.5");
			TypeName(host, "mine");
			TestHost.Run(host, "click SaveWindowSave", "wait 1", "click QuitToMenuButton", "wait 0.5", "click QuitWindowOK");
			// The test waits until the custom-levels list shows an item for the saved level.
			TestHost.Until(host, () => ScreenView.PointOf("level_mine") != null);

			string screen = host.Screen();
			Assert.Contains("text \"mine\"", screen);
			Assert.Contains("button PlayLevel", screen);
			// The list's preview has the same 550 × 350 size as the saved thumbnail.
			Texture preview = GameObject.Find("level_mine").GetComponent<S_LevelItem>().previewRenderer.material.mainTexture;
			Assert.Equal(new[] { 550, 350 }, new[] { preview.width, preview.height });

			TestHost.Run(host, "click PlayLevel");
			UntilLevel(host, "universalLevel4");
			Assert.Equal("mine", S_LevelLoader.instance().currentLevelName);
			// Started from the list, the level does not count as played from the editor; leaving
			// it brings back the list, which offers EditLevel.
			Assert.False(S_LevelLoader.instance().playingFromEditor);
			TestHost.Run(host, "click PauseToggle", "wait 0.5", "click QuitToMenu");
			TestHost.Until(host, () => ScreenView.PointOf("EditLevel") != null);
			TestHost.Run(host, "click EditLevel");
			UntilEditor(host);
			Assert.Equal(before, Level());
			TestHost.Run(host, "click SaveButton", "wait 0.5");
			// The level reopened from the list keeps its name in the save window.
			Assert.Contains("button LevelNameField \"mine\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ClearAllEmptiesTheLevelAndQuitGoesBackToTheMenuOrEndsTheGameSavingFirstIfAsked()
		{
			string home = TestHost.NewHome();
			Host host = NewLevel(home);
			TestHost.Run(host, "click WidthPlus");
			PlayableLevel(host);
			Tool(host, "AnimaTool", 6, 3);
			TestHost.Run(host, "click AnimaTool");
			Brick(host, "BrickA", "NormalType", 7, 11);
			string level = Level();
			TestHost.Run(host, "click ClearAllButton", "wait 0.5");
			Assert.Contains("text \"Remove everything from the level?\"", host.Screen());
			TestHost.Run(host, "click ClearAllWindowCancel", "wait 0.5");
			Assert.Equal(level, Level());
			TestHost.Run(host, "click ClearAllButton", "wait 0.5", "click ClearAllWindowOK", "wait 0.5");
			// Clear all leaves ten empty rows, an empty puzzle list, 0 destroys and lab 1, and the
			// width stays 16.
			Assert.Equal(string.Concat(Enumerable.Repeat("................\n", 10)) + "puzzle  destroys 0 lab 1 width 16", Level());

			TestHost.Run(host, "click QuitToMenuButton", "wait 0.5");
			Assert.Contains("text \"Back to the main menu? Save the level first?\"", host.Screen());
			// OK leaves without saving, so the levels folder stays empty.
			TestHost.Run(host, "click QuitWindowOK");
			TestHost.Until(host, () => Application.loadedLevelName == "menu" && ScreenView.PointOf("CustomLevelsBack") != null);
			Assert.Empty(Directory.GetFiles(LevelsDir));

			host = NewLevel(home);
			PlayableLevel(host);
			// The Save choice opens the save window, and saving there goes on to the menu.
			TestHost.Run(host, "click QuitToMenuButton", "wait 0.5", "click QuitWindowSave", "wait 0.5");
			TypeName(host, "kept");
			TestHost.Run(host, "click SaveWindowSave");
			TestHost.Until(host, () => Application.loadedLevelName == "menu" && ScreenView.PointOf("level_kept") != null);
			Assert.Contains("<cheese x=\"2\" y=\"1\"/>", S_MclFileCreator.GetXmlTextFromLevelName("kept"));

			// Quitting the game: OK quits; Save saves the level, then quits
			host = NewLevel(home);
			// OK ends the game at once, with no save.
			TestHost.Run(host, "click QuitGameButton", "wait 0.5", "click QuitGameWindowOK", "frames 2");
			Assert.True(host.Quit);
			host = NewLevel(home);
			PlayableLevel(host);
			TestHost.Run(host, "click QuitGameButton", "wait 0.5", "click QuitGameWindowSave", "wait 0.5");
			TypeName(host, "last");
			TestHost.Run(host, "click SaveWindowSave", "wait 1");
			Assert.True(host.Quit);
			Assert.True(File.Exists(Path.Combine(LevelsDir, "level_last.mcl")));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
