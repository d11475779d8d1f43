using System;
using System.Linq;
using Holoville.HOTween;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	// The tutorial screens of the levels (<screens>) and the feature presenters (<feature>), played from the pointer.
	public class TutorialTests
	{
		/// <summary>
		/// The projector that carries an S_Tutorial, or null when there is none. SingleOrDefault
		/// throws if two carry one, so a screen left over from an earlier level fails here.
		/// </summary>
		static S_TutorialProjector Screen() { return UnityEngine.Object.FindObjectsOfType<S_TutorialProjector>().SingleOrDefault(p => p.GetComponent<S_Tutorial>() != null); }

		// The projector has reached its place (no flight on).
		static bool Settled() { return HOTween.GetTweensById("movingToNextPosition", false).Count == 0; }

		// The cursor shown (S_CursorManager shows the object of the current type).
		static bool CursorIs(S_CursorManager.CursorType type) { return S_CursorManager.instance().cursorObjects[(int)type].activeSelf; }

		[Fact]
		public void ATutorialShowsItsStepsUntilItsConditionIsMetRightClickDismissesItAndNoneShowsWhenTutorialsAreOff()
		{
			// Lab 1, level 4 (the Point tutorial): press Play first, then drop the brick
			Host host = OpenLevel(1, 4);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			S_TutorialProjector screen = Screen();
			Assert.IsType<S_TutorialPoint>(screen.GetComponent<S_Tutorial>());
			Assert.Contains("text \"Press Play first and see where the mice go.\"", host.Screen());
			Assert.Contains("button TutorialPoint(Clone)", host.Screen());

			// A brick dropped before Play: it flies to the Undo button, and back once the brick is taken back
			PlaceBrick(host, "BrickButtonL_NORMAL(Clone)", 8, 8);
			// Wait for the flight tween to finish before reading the position, or x would be read
			// mid-flight.
			TestHost.Until(host, () => Settled() && host.Screen().Contains("Not like that: press Undo to take it back."), 300);
			Assert.True(screen.transform.position.x > 4f);
			TestHost.Run(host, "click UndoButton");
			TestHost.Until(host, () => host.Screen().Contains("text \"Press Play first and see where the mice go.\""), 300);
			Assert.Empty(manager.GetActiveBrickArray());

			// Play: the next step; a brick dropped now ends it, and it flies off
			TestHost.Run(host, "click PlayButton", "wait 1.5");
			// Index 1 is the second step of the path.
			Assert.Equal(1, screen.PathPositionIndex);
			Assert.Contains("text \"Now drop the brick where it helps them.\"", host.Screen());
			PlaceBrick(host, "BrickButtonL_NORMAL(Clone)", 8, 8);
			// Unity's bool operator is false once the object is destroyed, even though the C#
			// reference is not null.
			TestHost.Until(host, () => !screen, 300);
			Assert.DoesNotContain("Now drop the brick", host.Screen());

			// The level again (pause menu, Restart): a right click on the screen dismisses it
			TestHost.Run(host, "click PauseToggle", "click Restart");
			WaitForLevel(host);
			screen = Screen();
			Assert.Contains("text \"Press Play first and see where the mice go.\"", host.Screen());
			// Hovering the screen switches the cursor to KILL_MICE; button 1 is the right mouse
			// button.
			MouseAt(host, ScreenView.PointOf("TutorialPoint(Clone)").Value);
			Assert.True(CursorIs(S_CursorManager.CursorType.KILL_MICE));
			TestHost.Run(host, "press 1", "release 1");
			// The text goes at once, but the object is destroyed later, so it is awaited.
			Assert.DoesNotContain("Press Play first", host.Screen());
			TestHost.Until(host, () => !screen, 300);
			Assert.True(CursorIs(S_CursorManager.CursorType.NORMAL));

			// Lab 1, level 20 (the RailDrag tutorial): dragging the rail to the sixth brick ends it
			S_LevelLoader.instance().LoadPremadeLevel(0, 19, S_LevelLoader.LoadType.PLAY);
			TestHost.Until(host, () => host.Screen().Contains("text \"More bricks than hooks: drag the rail to see them all.\""), 900);
			WaitForLevel(host);
			// The press lands midway between the L and J hooks, on the rail itself.
			Vector3 rail = (ScreenView.PointOf("BrickButtonL_NORMAL(Clone)").Value + ScreenView.PointOf("BrickButtonJ_NORMAL(Clone)").Value) / 2f;
			MouseAt(host, rail);
			TestHost.Run(host, "press 0");
			MouseAt(host, rail + Vector3.right * 100f);
			TestHost.Run(host, "release 0");
			// Screen() is searched anew because the new level brings its own projector.
			TestHost.Until(host, () => Screen() == null, 300);

			// The screens placed in labs 3 and 4 (WaterShock, Crumbling, ActivePause) show their first frames
			foreach (var (lab, level, text) in new[] { (3, 3, "A voltage brick lies in the water."),
				(3, 20, "Use up your destroy charges before you drop a brick."), (4, 14, "Keep an eye on the mice.") })
			{
				// Lab and level are 1-based in the table and zero-based for the loader.
				S_LevelLoader.instance().LoadPremadeLevel(lab - 1, level - 1, S_LevelLoader.LoadType.PLAY);
				TestHost.Until(host, () => host.Screen().Contains("text \"" + text + "\""), 900);
				WaitForLevel(host);
			}
			// ActivePause hides Play and pauses once the mice are past the middle; dismissed then, it brings Play back
			TestHost.Run(host, "click PlayButton");
			// The longer timeout lets the mice walk past the middle.
			TestHost.Until(host, () => S_Brick_Manager.instance().isActivePause, 1800);
			TestHost.Run(host, "wait 5");
			MouseAt(host, ScreenView.PointOf("TutorialActivePause(Clone)").Value);
			TestHost.Run(host, "press 1", "release 1");
			Assert.True(S_Brick_Manager.instance().GetPlayButtonRootTransform().gameObject.activeSelf);

			// Tutorials off in the pause menu's options: the level restarted shows none
			TestHost.Run(host, "click PauseToggle", "click Options", "wait 0.5", "click TutorialsToggle", "click OptionsBack", "wait 0.5", "click Restart");
			WaitForLevel(host);
			Assert.True(S_Settings.Instance.GetTutorialsDisabled());
			Assert.Null(Screen());
			Assert.DoesNotContain("Keep an eye on the mice.", host.Screen());
			// Exceptions are gathered across the whole test, including every level loaded above.
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AfterTheWinOfAFeaturesFirstLevelItsPresenterDropsTheBrickWhoseBlueprintClosesAndLetsTheLevelEnd()
		{
			// Lab 4, level 6: acid; the brick laid across the pit
			Host host = OpenLevel(4, 6);
			S_Brick_Manager manager = S_Brick_Manager.instance();
			PlaceBrick(host, "BrickButtonI_NORMAL(Clone)", 6, 6);
			TestHost.Run(host, "wait 1", "click PlayButton", "wait 0.5", "click SpeedToggle");
			TestHost.Until(host, () => UnityEngine.Object.FindObjectOfType<S_BrickPresenter>() != null);
			S_BrickPresenter presenter = UnityEngine.Object.FindObjectOfType<S_BrickPresenter>();
			Assert.Equal(S_BrickPresenter.FeatureType.ACID, presenter.thisType);
			// All 3 mice are still counted while the presenter is on.
			Assert.Equal(3, manager.GetMouseCount());

			// It drops beside the cheese and waits for its click; the level waits for it
			TestHost.Run(host, "wait 2");
			// Its y is -4 to three decimals, and its x lies about 2 units from the cheese.
			Assert.Equal(-4f, presenter.transform.position.y, 3);
			Assert.InRange(Mathf.Abs(presenter.transform.position.x - S_Cheese.instance().GetWorldPosition().x), 1.9f, 2.1f);
			Assert.Contains("button PresenterACID(Clone)", host.Screen());
			// The win is held back until the presenter's blueprint is closed.
			Assert.False(manager.GetLevelEnded());
			Assert.DoesNotContain("Level complete!", host.Screen());

			// The click: the blueprint with the feature's title and text, then its OK button
			TestHost.Run(host, "click PresenterACID(Clone)", "wait 1");
			Assert.DoesNotContain("button PresenterACID(Clone)", host.Screen());
			TestHost.Until(host, () => host.Screen().Contains("button BluePrintOK"), 600);
			string screen = host.Screen();
			Assert.Contains("text \"Acid\"", screen);
			Assert.Contains("text \"Acid kills the mice that fall into it.\"", screen);
			// The click that opens the blueprint counts the feature as unlocked; the count then
			// reads 9.
			Assert.Equal(9, S_StatsManager.instance().GetStat(S_StatsManager.StatTypes.FEATURES_UNLOCKED));

			// OK: it goes, and the level ends with its win panel
			TestHost.Run(host, "click BluePrintOK");
			TestHost.Until(host, () => !presenter && manager.GetLevelEnded(), 300);
			TestHost.Run(host, "wait 1");
			screen = host.Screen();
			Assert.DoesNotContain("text \"Acid\"", screen);
			Assert.Contains("text \"Level complete!\"", screen);
			Assert.Contains("button WinNext", screen);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
