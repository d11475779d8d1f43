/*
 * Each test opens a lab level with LevelSteps.OpenLevel and drives it with pointer, click and wait
 * commands. It checks the result through singletons such as S_Brick_Manager, S_Cheese, S_Cat and
 * S_MiniMap, and through the screen text. Local helpers read a brick's grid cells, record
 * something on every frame while waiting for a condition, and play lab 1 level 20 to a win. Most
 * tests end by asserting that Engine.Exceptions is empty, so an exception thrown by the game
 * during the steps fails them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	// The controls of a level: undo, restart, pause and its options, active pause, speed, next level, the camera of a
	// wide level and the cat.
	public class LevelControlTests
	{
		/// <summary>
		/// Maps each tile of the brick to its grid cell and sorts by x, then y. Two lists for the
		/// same placement then compare equal whatever the order of the tiles, which lets undo be
		/// checked to restore a brick on the very same cells.
		/// </summary>
		static List<Vector2> Cells(S_Brick brick)
		{
			return brick.p_brickTileArray.Select(t => S_Brick_Manager.instance().CalculateIndex(t.transform.position)).OrderBy(v => v.x).ThenBy(v => v.y).ToList();
		}

		/// <summary>
		/// Calls watch before done on every frame that TestHost.Until checks, so the recorder also
		/// sees the frame on which done becomes true; maxFrames bounds the wait and is 3600 by
		/// default.
		/// </summary>
		static void Watch(Host host, Func<bool> done, Action watch, int maxFrames = 3600)
		{
			TestHost.Until(host, () => { watch(); return done(); }, maxFrames);
		}

		// Lab 1 level 20 won: the two O bricks fill the pit, the T is a step to the wall, the I and the last O a way down.
		static void WinLevel20(Host host)
		{
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// Each pair is a brick button letter and the grid column its main tile is dropped
			// over, at row 8. The 1.5 second wait lets each brick fall and settle before the next
			// one is taken.
			foreach (var place in new[] { ("O", 3), ("O", 3), ("O", 11), ("T", 7) })
			{
				PlaceBrick(host, "BrickButton" + place.Item1 + "_NORMAL(Clone)", place.Item2, 8);
				TestHost.Run(host, "wait 1.5");
			}
			Vector3 p = ScreenView.PointOf("BrickButtonI_NORMAL(Clone)").Value;
			TestHost.Run(host, string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y), "press 0", "frames 2", "release 0", "press 1", "release 1");
			PointAt(host, 10, 7);
			// With the bricks in place, Play releases the mice and the speed toggle hurries them;
			// the wait ends when the manager reports the level ended.
			TestHost.Run(host, "press 0", "release 0", "wait 1.5", "click PlayButton", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, manager.GetLevelEnded);
		}

		[Fact]
		public void UndoTakesBackTheLastPlacementDestructionAndReleaseOfTheMice()
		{
			// Lab 1 level 13: a Z brick on the rail, one destroy charge, the mice on the reel
			Host host = OpenLevel(13);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The Z is dropped over 6, 2 and falls; its cells are kept so the second undo can be
			// checked to put it back in the same place.
			PlaceBrick(host, "BrickButtonZ_NORMAL(Clone)", 6, 2);
			TestHost.Run(host, "wait 1");
			List<Vector2> placed = Cells(manager.GetActiveBrickArray().Single());
			Assert.DoesNotContain("BrickButtonZ", host.Screen());

			// The brick destroyed
			TestHost.Run(host, "click DestroyToggle");
			PointAt(host, 6, 2);
			// Two frames let the new pointer position register before the click that destroys the
			// brick; the level's only destroy charge is then spent.
			TestHost.Run(host, "frames 2", "press 0", "release 0", "wait 1");
			Assert.Empty(manager.GetActiveBrickArray());
			Assert.Equal(0, manager.GetDestroyTimes());

			// The mice released: the first one takes the anima stone by the reel
			TestHost.Run(host, "click PlayButton", "wait 1.6");
			Assert.True(S_Cheese.instance().p_cheeseOut);
			Assert.NotEqual(S_Mouse.MouseState.ON_REEL, manager.GetMouseList()[0].GetCurrentState());
			Assert.Empty(manager.GetStarList());

			// Each undo goes one step back
			TestHost.Run(host, "click UndoButton", "wait 1.5");
			Assert.False(S_Cheese.instance().p_cheeseOut);
			Assert.Equal(3, manager.GetMouseCount());
			Assert.All(manager.GetMouseList(), m => Assert.Equal(S_Mouse.MouseState.ON_REEL, m.GetCurrentState()));
			Assert.Empty(manager.GetActiveBrickArray());
			string screen = host.Screen();
			Assert.Contains("button PlayButton", screen);
			Assert.Contains("text \"0/3\"", screen);
			Assert.Single(manager.GetStarList());
			Assert.Contains("text \"0/1\"", screen);

			// The second undo brings back the destroyed brick on the cells it had and returns the
			// destroy charge.
			TestHost.Run(host, "click UndoButton", "wait 1.5");
			Assert.Equal(placed, Cells(manager.GetActiveBrickArray().Single()));
			Assert.Equal(1, manager.GetDestroyTimes());
			Assert.DoesNotContain("BrickButtonZ", host.Screen());

			// The third undo takes back the placement: the Z is on the rail again with count 01,
			// and with nothing left to undo the undo button is hidden.
			TestHost.Run(host, "click UndoButton", "wait 1.5");
			Assert.Empty(manager.GetActiveBrickArray());
			screen = host.Screen();
			Assert.Contains("button BrickButtonZ_NORMAL(Clone)", screen);
			Assert.Contains("text \"01\"", screen);
			Assert.DoesNotContain("button UndoButton", screen);
			Assert.Equal(3, manager.GetMouseCount());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RestartInThePauseMenuReloadsTheLevelAsItWasLoaded()
		{
			Host host = OpenLevel(2);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The grid as text before any step, to compare with the grid after the restart.
			string loaded = manager.GetArrayString();
			PlaceBrick(host, "BrickButtonI_NORMAL(Clone)", 4, 5);
			// Restart is chosen while the pause menu has time stopped, yet time scale must be 1
			// right after it.
			TestHost.Run(host, "click PlayButton", "wait 2", "click PauseToggle", "wait 0.5", "click Restart");
			Assert.Equal(1f, Time.timeScale);
			WaitForLevel(host);
			TestHost.Run(host, "wait 1");

			Assert.Equal(loaded, manager.GetArrayString());
			Assert.False(manager.GetLevelEnded());
			Assert.False(manager.GetGameOverCoroutineStarted());
			Assert.False(S_Cheese.instance().p_cheeseOut);
			Assert.Equal(3, manager.GetMouseCount());
			Assert.All(manager.GetMouseList(), m => Assert.Equal(S_Mouse.MouseState.ON_REEL, m.GetCurrentState()));
			// Only the pre-placed brick remains; the one placed before the restart is gone and the
			// rail shows 02 again.
			Assert.Single(manager.GetActiveBrickArray());
			Assert.Null(UnityEngine.Object.FindObjectOfType<S_SummaryScreen>());
			string screen = host.Screen();
			Assert.DoesNotContain("No mouse made it", screen);
			Assert.Contains("button PlayButton", screen);
			Assert.Contains("text \"0/3\"", screen);
			Assert.Contains("text \"02\"", screen);

			// and it plays again
			host.Execute("click PlayButton");
			TestHost.Until(host, () => manager.GetMouseList()[0].GetCurrentState() == S_Mouse.MouseState.WALK);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ThePauseMenuStopsTimeAndSoundShowsTheOptionsAndResumes()
		{
			Host host = OpenLevel(1);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// One second after Play the piston loop is sounding; the music volume is kept to check
			// that pausing lowers it and resuming restores it.
			TestHost.Run(host, "click PlayButton", "wait 1");
			S_Mouse mouse = manager.GetMouseList()[0];
			Assert.True(AudioController.IsPlaying("PistonLoop"));
			float music = AudioController.GetCategoryVolume("Music");

			// Pause stops time, pauses the piston loop and cuts the music to a third, so a mouse
			// stays where it is over a second of waiting.
			TestHost.Run(host, "click PauseToggle");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(AudioController.GetPlayingAudioObjects("PistonLoop", true).Single().IsPaused());
			Assert.Equal(music / 3f, AudioController.GetCategoryVolume("Music"), 3);
			Vector3 at = mouse.transform.position;
			TestHost.Run(host, "wait 1");
			Assert.Equal(at, mouse.transform.position);

			// The options of the menu, in the level
			TestHost.Run(host, "click Options", "wait 0.5");
			string screen = host.Screen();
			Assert.Contains("button SfxSlider", screen);
			Assert.Contains("button MusicSlider", screen);
			Assert.Contains("text \"Tooltips\"", screen);
			Assert.DoesNotContain("button Resume", screen);
			bool tutorialsDisabled = S_Settings.Instance.GetTutorialsDisabled();
			// The tooltips toggle flips the tutorials setting at once, while still in the level.
			TestHost.Run(host, "click TutorialsToggle");
			Assert.NotEqual(tutorialsDisabled, S_Settings.Instance.GetTutorialsDisabled());
			TestHost.Run(host, "click OptionsBack", "wait 0.5");
			screen = host.Screen();
			Assert.Contains("button Resume", screen);
			Assert.DoesNotContain("button SfxSlider", screen);

			// Resume restores time, the piston sound and the full music volume, and the mouse
			// moves on.
			TestHost.Run(host, "click Resume", "wait 0.5");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(AudioController.IsPlaying("PistonLoop"));
			Assert.Equal(music, AudioController.GetCategoryVolume("Music"), 3);
			Assert.NotEqual(at, mouse.transform.position);
			Assert.DoesNotContain("button Resume", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ActivePauseFreezesMiceAndBricksWhileBricksCanBePlaced()
		{
			Host host = OpenLevel(2);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// Active pause, unlike the pause menu, leaves time scale at 1 and turns on the
			// grayscale effect. Instead the first mouse keeps its place and state, the second
			// stays on the reel, and the speed toggle is hidden.
			TestHost.Run(host, "click PlayButton", "wait 1.2", "click ActivePauseToggle");
			Assert.True(manager.isActivePause);
			Assert.True(UnityEngine.Object.FindObjectOfType<GrayscaleEffect>().enabled);
			Assert.Equal(1f, Time.timeScale);
			S_Mouse mouse = manager.GetMouseList()[0];
			S_Mouse.MouseState state = mouse.GetCurrentState();
			Vector3 position = mouse.transform.position;
			TestHost.Run(host, "wait 2");
			Assert.Equal(position, mouse.transform.position);
			Assert.Equal(state, mouse.GetCurrentState());
			Assert.Equal(S_Mouse.MouseState.ON_REEL, manager.GetMouseList()[1].GetCurrentState());
			Assert.DoesNotContain("button SpeedToggle", host.Screen());

			// A brick placed in the air stays there
			Vector3 p = ScreenView.PointOf("BrickButtonI_NORMAL(Clone)").Value;
			TestHost.Run(host, string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y), "press 0", "frames 2", "release 0", "press 1", "release 1");
			PointAt(host, 7, 8);
			TestHost.Run(host, "press 0", "release 0", "wait 1");
			S_Brick brick = manager.GetActiveBrickArray().Last();
			Assert.Equal(2, manager.GetActiveBrickArray().Count);
			Assert.Equal(new Vector2(7, 8), brick.GetMainTileIndex());
			Assert.Equal(position, mouse.transform.position);

			// Off again: the brick falls, the mouse goes on
			TestHost.Run(host, "click ActivePauseToggle", "wait 1");
			Assert.False(manager.isActivePause);
			Assert.False(UnityEngine.Object.FindObjectOfType<GrayscaleEffect>().enabled);
			Assert.Equal(new Vector2(7, 7), brick.GetMainTileIndex());
			Assert.True(!mouse || mouse.transform.position != position);
			Assert.Contains("button SpeedToggle", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void SpeedSwitchesBetweenNormalAndTripleSpeed()
		{
			Host host = OpenLevel(1);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			TestHost.Run(host, "click PlayButton", "wait 1");
			Assert.Contains("button SpeedToggle [Normal]", host.Screen());
			S_Mouse mouse = manager.GetMouseList()[0];
			TestHost.Until(host, () => mouse.GetCurrentState() == S_Mouse.MouseState.WALK);
			// The distance in grid index units that the first mouse walks in 60 frames at normal
			// speed.
			float x = mouse.GetIndexPosition().x;
			host.Frames(60);
			float normal = mouse.GetIndexPosition().x - x;

			TestHost.Run(host, "click SpeedToggle");
			Assert.Equal(3f, Time.timeScale);
			Assert.True(manager.GetSpeedUp());
			Assert.Contains("button SpeedToggle [Active]", host.Screen());
			x = mouse.GetIndexPosition().x;
			// At time scale 3, 20 frames must cover exactly the distance that 60 frames covered at
			// normal speed, so walking follows scaled time.
			host.Frames(20);
			Assert.Equal(normal, mouse.GetIndexPosition().x - x);

			TestHost.Run(host, "click SpeedToggle");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(manager.GetSpeedUp());
			Assert.Contains("button SpeedToggle [Normal]", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void NextLevelAfterAWinMovesOnToTheFollowingLevelAndAfterTheLastToTheMap()
		{
			Host host = OpenLevel(1);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			// The camera rig; on the way to the next level it swings right past x 30 and then
			// comes back to 0.
			Transform rig = manager.GetBrickCameraTransform();
			TestHost.Run(host, "click PlayButton", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, manager.GetLevelEnded);
			TestHost.Run(host, "wait 1.5", "click WinNext");
			float farthest = 0f;
			// Records the rig's farthest x on each frame until the next level is loaded and the
			// manager is no longer loading one.
			Watch(host, () => manager.GetLevelLoaded() && !manager.IfLoadingNextLevel(), () => farthest = Mathf.Max(farthest, rig.position.x));
			Assert.True(farthest > 30f);
			Assert.Equal(0f, rig.position.x, 3);
			Assert.Equal("universalLevel1", Application.loadedLevelName);
			// The manager instance is the same across levels of one scene; it now holds level
			// index 1, shown as Level 2, with its own bricks, mice and reel cell.
			Assert.Same(manager, S_Brick_Manager.instance());
			Assert.Equal(1, manager.GetLevelNumber());
			TestHost.Run(host, "wait 2");
			string screen = host.Screen();
			Assert.Contains("text \"Level 2\"", screen);
			Assert.Contains("button BrickButtonI_NORMAL(Clone)", screen);
			Assert.Contains("button PlayButton", screen);
			Assert.DoesNotContain("Level complete!", screen);
			Assert.Equal(3, manager.GetMouseCount());
			Assert.Equal(new Vector2(9, 5), S_Reel.instance().GetArrayIndex());
			Assert.Empty(Engine.Exceptions);

			// The last level of the lab: next goes back to the map
			host = OpenLevel(20);
			// Level 20 is the last of lab 1: its win is saved as level index 19 of world 0, and
			// WinNext returns to the map scene instead of opening another level.
			WinLevel20(host);
			Assert.Equal(3, S_Brick_Manager.instance().GetMouseCount());
			TestHost.Run(host, "wait 1.5", "click WinNext", "wait 3");
			Assert.Equal("mapa", Application.loadedLevelName);
			Assert.Equal(3, S_SaveManager.instance.GetLevelInfo(0, 19).miceSurvived);
			Assert.Contains("text \"Lab 1\"", host.Screen());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheCameraOfAWideLevelPansByDragAndByTheMiniMapThatShowsWhatIsInTheLevel()
		{
			// Lab 1 level 13 is two screens wide: the cheese on the left, the reel and an anima stone on the right
			Host host = OpenLevel(13);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			Transform rig = manager.GetBrickCameraTransform();
			S_MiniMap map = S_MiniMap.instance();
			// Width 30 cells; the rig starts at -7.5, showing the left end of the level.
			Assert.Equal(30, manager.GetArrayWidth());
			Assert.Equal(-7.5f, rig.position.x, 3);
			Assert.Contains("button MiniMap", host.Screen());
			// Icon positions run from -1 at the map's left edge to 1 at its right as -1 + 2 x cell
			// / width: the cheese at 2.5 of 30 gives about -0.833, and the reel at 27.5 gives
			// about 0.833.
			Assert.Equal(-1f + 2f * 2.5f / 30f, map.cheeseIcon.xPosition, 3);
			Assert.Equal(-1f + 2f * 27.5f / 30f, map.reelIcon.xPosition, 3);
			// Icons made at run time are clones: three mouse icons and one anima icon, at cell 28.
			S_GUI_SpriteElement[] icons = map.GetComponentsInChildren<S_GUI_SpriteElement>().Where(i => i.name.EndsWith("(Clone)")).ToArray();
			Assert.Equal(3, icons.Count(i => i.name == "MouseIcon(Clone)"));
			Assert.Equal(-1f + 2f * 28f / 30f, icons.Single(i => i.name == "AnimaIcon(Clone)").xPosition, 3);

			// A click at the right end of the map shows the end of the level
			Vector3 mapAt = ScreenView.PointOf("MiniMap").Value;
			float mapWidth = map.sprite.width;
			// A click 2 pixels inside the right end of the map moves the rig to its rightmost x,
			// 7.5, and moves the highlight into the right half.
			TestHost.Run(host, string.Format(CultureInfo.InvariantCulture, "click {0} {1}", mapAt.x + mapWidth / 2f - 2f, mapAt.y));
			Assert.Equal(7.5f, rig.position.x, 3);
			float highlight = map.highlightSprite.transform.localPosition.x;
			Assert.True(highlight > 0f);

			// Dragging the level with the middle button: it goes with the pointer
			TestHost.Run(host, "mouse 600 500", "press 2", "mouse 700 500", "mouse 900 500", "release 2");
			Assert.True(rig.position.x < 7.5f - 4f);
			Assert.True(map.highlightSprite.transform.localPosition.x < highlight);
			TestHost.Run(host, "mouse 600 500", "press 2", "mouse 1900 500", "release 2");
			Assert.Equal(-7.5f, rig.position.x, 3);

			// The mice go along the map
			TestHost.Run(host, "click PlayButton", "wait 2");
			// A mouse icon past the anima stone's position shows that the icons follow the walking
			// mice.
			Assert.Contains(icons, i => i && i.name == "MouseIcon(Clone)" && i.xPosition > -1f + 2f * 28f / 30f);

			// Restarted, the level is seen from its start again, with its map
			TestHost.Run(host, "click MiniMap", "click PauseToggle", "wait 0.5", "click Restart");
			WaitForLevel(host);
			Assert.Equal(-7.5f, rig.position.x, 3);
			Assert.Contains("button MiniMap", host.Screen());
			Assert.Equal(3, map.GetComponentsInChildren<S_GUI_SpriteElement>().Count(i => i.name == "MouseIcon(Clone)"));
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// The clip names the cat can play, tried in this order; the first one found playing counts
		/// as the current clip.
		/// </summary>
		static readonly string[] CatClips = { "show", "hide", "idle", "win", "loose", "mouseDeath", "animaCollected" };

		[Fact]
		public void TheCatReactsToTheShowTheAnimaTheDeadMiceTheWinAndTheLoss()
		{
			Host host = OpenLevel(13);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			Assert.True(S_Cat.instance().catRenderer.enabled);
			// What the cat plays, each clip once for as long as it plays
			List<string> seen = new List<string>();
			// Adds a clip only when it differs from the last one added, so a clip playing over
			// many frames counts once and plays separated by another clip each count.
			Action watch = () =>
			{
				S_Cat cat = S_Cat.instance();
				string playing = cat ? CatClips.FirstOrDefault(c => cat.catAnimation.IsPlaying(c)) : null;
				if (playing != null && (seen.Count == 0 || seen.Last() != playing)) seen.Add(playing);
			};

			// The anima stone by the reel, then the way up to the cheese
			PlaceBrick(host, "BrickButtonZ_NORMAL(Clone)", 6, 2);
			TestHost.Run(host, "wait 1", "click PlayButton", "wait 0.5", "click SpeedToggle");
			// The watch runs in three stages: until one anima is collected, until the level ends,
			// and until the win clip is over.
			Watch(host, () => manager.GetNumberOfCollectedAnima() == 1, watch);
			Watch(host, manager.GetLevelEnded, watch);
			Watch(host, () => !S_Cat.instance().catAnimation.IsPlaying("win"), watch);
			Assert.Equal(new[] { "idle", "animaCollected", "idle", "win", "idle" }, seen);

			// Lab 1 level 2 without a brick: the cat comes in, then the mice fall into the pit one by one
			TestHost.Run(host, "wait 1", "click WinQuit", "wait 3");
			seen.Clear();
			// The level 2 cog is clicked by its path on the map. The wait requires a new manager
			// instance so that the level just left cannot satisfy it.
			host.Execute("click Lab1/Level2/CogGold(Clone)");
			Watch(host, () => S_Brick_Manager.instance() != manager && S_Brick_Manager.instance().GetLevelLoaded()
				&& S_Cat.instance().catAnimation.IsPlaying("idle"), watch);
			Assert.Equal(new[] { "show", "idle" }, seen);
			Assert.True(S_Cat.instance().catRenderer.enabled);
			manager = S_Brick_Manager.instance();
			host.Execute("click PlayButton");
			Watch(host, manager.GetLevelEnded, watch);
			Watch(host, () => !S_Cat.instance().catAnimation.IsPlaying("loose"), watch);
			// the loss takes the place of the last mouse's death
			Assert.Equal(new[] { "show", "idle", "mouseDeath", "idle", "mouseDeath", "idle", "loose", "idle" }, seen);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
