using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MouseCraftPlayer;
using UnityEngine;
using Xunit;
using static MouseCraftTests.LevelSteps;

namespace MouseCraftTests
{
	// The kinds of brick, the liquids, the rat and the collectibles, each in the campaign level that shows it
	// (src/Resources/Levels/lab2_01 ... lab4_16), played from the pointer as a player would.
	public class BrickKindTests
	{
		// A click on a cell of the grid: press and release there.
		static void ClickAt(Host host, int x, int y)
		{
			PointAt(host, x, y);
			// Two frames after the press and after the release, so the game sees each in a frame
			// of its own.
			TestHost.Run(host, "press 0", "frames 2", "release 0", "frames 2");
		}

		// Takes a brick from its hook on the rail: press on it and hold a moment.
		static void TakeBrick(Host host, string button)
		{
			LevelSteps.TakeBrick(host, "BrickButton" + button + "(Clone)");
		}

		static void Play(Host host, bool fast)
		{
			host.Execute("click PlayButton");
			if (fast) TestHost.Run(host, "wait 0.5", "click SpeedToggle");
		}

		/// <summary>
		/// Looked up on each use, so a test that opens another level gets that level's manager.
		/// </summary>
		static S_Brick_Manager Manager { get { return S_Brick_Manager.instance(); } }
		static List<S_Mouse> Mice() { return Manager.GetMouseList().ToList(); }
		static int Stat(S_StatsManager.StatTypes type) { return S_StatsManager.instance().GetStat(type); }
		static int LevelStat(S_StatsManager.StatTypes type) { return S_StatsInLevel.instance().statsDictionaryInLevel[type]; }
		static S_ArrayElement Cell(int x, int y) { return Manager.GetArrayIndex(x, y); }
		/// <summary>
		/// Single throws unless exactly one placed brick has that type, so each test's level must
		/// hold just one.
		/// </summary>
		static S_Brick Placed(S_Brick.BrickType type) { return Manager.GetActiveBrickArray().Single(b => b.p_type == type); }

		[Fact]
		public void ARubberBrickBouncesTheMouseThatLandsOnItAndSavesItFromAKillingFall()
		{
			// Lab 2, level 11: from the ledge the mice fall five cells; the jelly lies at the bottom
			Host host = OpenLevel(2, 11);
			TakeBrick(host, "I_RUBBER");
			Drop(host, 5, 5);
			// Thirty frames let the dropped brick come to rest before its tile index is read.
			host.Frames(30);
			S_Brick jelly = Placed(S_Brick.BrickType.RUBBER);
			Assert.Equal(new Vector2(5, 1), jelly.GetMainTileIndex());
			S_Mouse first = Mice()[0];
			Play(host, true);
			HashSet<S_Mouse.MouseState> seen = new HashSet<S_Mouse.MouseState>();
			// The state is recorded every frame, so the FALLING state is caught even though it is
			// over by the time BOUNCE comes.
			TestHost.Until(host, () => { seen.Add(first.GetCurrentState()); return first.GetCurrentState() == S_Mouse.MouseState.BOUNCE; });
			Assert.Contains(S_Mouse.MouseState.FALLING, seen);
			Assert.Equal(new Vector2(4, 2), first.GetIndexPosition());
			Assert.True(jelly.animation.IsPlaying("A_RubberBrickBounce0"));
			TestHost.Until(host, () => first.GetCurrentState() == S_Mouse.MouseState.EAT);
			Assert.Equal(0, Stat(S_StatsManager.StatTypes.MICE_KILLED));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ACrumblingTileCracksUnderTheFirstMouseAndBreaksUnderTheSecond()
		{
			// Lab 2, level 6: the crumbling brick fills the pit in the mice's way
			Host host = OpenLevel(2, 6);
			TakeBrick(host, "I_CRUMBLING");
			Drop(host, 7, 6, 1);
			host.Frames(30);
			S_CrumblingBrickTile top = (S_CrumblingBrickTile)Cell(7, 4);
			S_CrumblingBrick brick = (S_CrumblingBrick)top.GetBrick();
			List<S_Mouse> mice = Mice();
			Play(host, true);
			// x > 7 means the mouse has walked past the crumbling brick's column.
			TestHost.Until(host, () => mice[0].GetIndexPosition().x > 7);
			Assert.Equal(1, top.currentTouchCount);
			Assert.Same(brick.GetCrumblingBrickMaterial(1), top.renderer.sharedMaterial);
			Assert.Same(top, Cell(7, 4));

			TestHost.Until(host, () => mice[1].GetIndexPosition().x > 7);
			Assert.Equal(2, top.currentTouchCount);
			// A broken tile leaves the grid, so its cell reads null.
			TestHost.Until(host, () => Cell(7, 4) == null);
			Assert.Equal(3, brick.p_brickTileList.Count);
			// A Unity object converts to true while it is not destroyed: both mice are still
			// alive.
			Assert.All(mice.Take(2), m => Assert.True(m));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnExplodingBrickIsArmedByATouchAndAfterItsCountKillsTheMouseAndRatNearItAndBreaksTheWall()
		{
			// Lab 4, level 1: the bomb dropped beside the rat, against the wall of bricks; the first mouse comes down
			// beside it just before it blows
			Host host = OpenLevel(4, 1);
			S_Rat rat = Manager.GetRatList().Single();
			TakeBrick(host, "O_EXPLODING");
			// The bomb is dropped only once the rat stands at column 5, so that the bomb at column
			// 6 lands beside it.
			TestHost.Until(host, () => rat.GetIndexPosition().x == 5);
			Drop(host, 6, 1);
			S_ExplodingBrick bomb = (S_ExplodingBrick)Placed(S_Brick.BrickType.EXPLODING);
			Assert.False(bomb.GetIsArmed());
			TestHost.Until(host, bomb.GetIsArmed, 120);
			float armed = Time.time;
			TestHost.Run(host, "wait 0.2", "click PlayButton");
			S_Mouse first = Mice()[0];
			S_Brick wall = Placed(S_Brick.BrickType.NORMAL);
			// The bomb object compares false once it has been destroyed by the blast.
			TestHost.Until(host, () => !bomb);
			// Counted from arming, the blast comes 3.4 to 3.7 seconds later.
			Assert.InRange(Time.time - armed, 3.4f, 3.7f);
			Assert.False(rat);
			Assert.False(first);
			// Rats killed is read from the level's own stats, mice killed from the overall stats.
			Assert.Equal(1, LevelStat(S_StatsManager.StatTypes.RATS_KILLED_TNT));
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_TNT));
			// The wall lost the three tiles beside the bomb; the top one falls
			Assert.Single(wall.p_brickTileList);
			host.Frames(30);
			// After 30 frames the remaining top tile has fallen to row 1.
			Assert.Same(wall.p_brickTileList[0], Cell(8, 1));
			for (int y = 2; y <= 4; y++) Assert.Null(Cell(8, y));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AVoltageBrickKillsTheMouseThatTouchesItAndElectrifiesThePoolItLiesIn()
		{
			// Lab 3, level 1: the voltage brick lies in the pool across the mice's way
			Host host = OpenLevel(3, 1);
			S_Brick voltage = Placed(S_Brick.BrickType.VOLTAGE);
			// Every cell of the pool, columns 6 to 8 and rows 1 to 2, is electrified.
			for (int x = 6; x <= 8; x++)
				for (int y = 1; y <= 2; y++) Assert.True(Manager.GetLiquidElement(new Vector2(x, y)).GetIsElectric());
			Assert.Equal(S_BrickTile.InLiquid.IN_WATER, voltage.p_brickTileArray[0].GetLiquidStatus());
			S_Mouse first = Mice()[0];
			Play(host, false);
			TestHost.Until(host, () => first.GetCurrentState() == S_Mouse.MouseState.ELECTROCUTE_FALL);
			Assert.Equal(new Vector2(6, 3), first.GetIndexPosition());
			TestHost.Until(host, () => !first);
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_ELECTRIC));
			// Three mice at the start less the one electrocuted.
			Assert.Equal(2, Manager.GetMouseCount());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void APlacedMovingBrickCanBeTakenAgainAndPlacedElsewhereUntilItIsDamaged()
		{
			// Lab 4, level 11: the moving brick stands in the mice's way; the gap needs it, the acid eats it
			Host host = OpenLevel(4, 11);
			S_MovingBrick moving = (S_MovingBrick)Placed(S_Brick.BrickType.MOVING);
			Assert.True(moving.IsMovable);
			// A click on a placed moving brick puts it back in the hand and frees its cells.
			ClickAt(host, 7, 3);
			Assert.True(Manager.IsBrickInHand());
			Assert.Null(Cell(7, 3));
			Drop(host, 4, 4);
			host.Frames(30);
			Assert.False(Manager.IsBrickInHand());
			Assert.Equal(new Vector2(4, 1), moving.GetMainTileIndex());
			// (5, 2) is another tile of the same brick, whose main tile is at (4, 1).
			Assert.Same(moving, ((S_BrickTile)Cell(5, 2)).GetBrick());

			// Taken again and dropped into the acid: a tile is eaten, and the brick stays
			ClickAt(host, 4, 2);
			Assert.True(Manager.IsBrickInHand());
			Assert.Null(Cell(4, 1));
			Drop(host, 10, 2);
			host.Frames(2);
			Assert.Equal(new Vector2(10, 2), moving.GetMainTileIndex());
			// Waits until the acid has eaten at least one of the four tiles.
			TestHost.Until(host, () => moving.p_brickTileList.Count < 4, 400);
			Assert.False(moving.IsMovable);
			// A damaged moving brick can no longer be taken: the click leaves the hand empty.
			ClickAt(host, 10, 3);
			Assert.False(Manager.IsBrickInHand());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void NothingDestroysAnIndestructibleBrickNeitherAcidNorTheDestroyMode()
		{
			// Lab 4, level 16: the indestructible brick in the acid pit, and one destroy charge
			Host host = OpenLevel(4, 16);
			TakeBrick(host, "O_INDESTRUCTIBLE");
			Drop(host, 6, 1);
			S_Brick brick = Placed(S_Brick.BrickType.INDESTRUCTIBLE);
			// Four seconds in the acid, longer than the 3.2 seconds in which a normal brick loses
			// two tiles in the acid test below.
			TestHost.Run(host, "wait 4");
			Assert.Equal(4, brick.p_brickTileList.Count);
			Assert.Same(brick, ((S_BrickTile)Cell(6, 1)).GetBrick());

			host.Execute("click DestroyToggle");
			Assert.True(Manager.GetDestroyMode());
			ClickAt(host, 7, 2);
			// No brick is marked for destroying, so the charge is not spent.
			Assert.Null(Manager.GetBrickToDestroyScript());
			Assert.True(brick);
			Assert.Equal(4, brick.p_brickTileList.Count);
			Assert.Equal(1, Manager.GetDestroyTimes());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MiceSwimAndDrownAfterTheTimeLimitWhileAcidKillsAtOnceAndEatsTheBricksInIt()
		{
			// Lab 2, level 1: the pool without its step; the first mouse swims, slower, and drowns
			Host host = OpenLevel(2, 1);
			S_Mouse first = Mice()[0];
			Play(host, true);
			TestHost.Until(host, first.GetIsUnderWater);
			float dived = Time.time;
			Assert.Equal(new Vector2(5, 2), first.GetIndexPosition());
			// The countdown shows 10 when the mouse dives; it drowns 10 to 10.8 seconds later.
			Assert.Contains("text \"10\"", host.Screen());
			TestHost.Until(host, () => !first);
			Assert.InRange(Time.time - dived, 10f, 10.8f);
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_WATER));
			Assert.Empty(Engine.Exceptions);

			// At low quality the water is drawn as one mesh: a part for each water cell
			QualitySettings.SetQualityLevel(0);
			// Lab and level are 0-based here: (1, 0) is lab 2, level 1, the level opened above.
			S_LevelLoader.instance().LoadPremadeLevel(1, 0, S_LevelLoader.LoadType.PLAY);
			TestHost.Run(host, "wait 3");
			WaitForLevel(host);
			// p_waterElementMeshes is private, so it is read by reflection.
			Assert.Equal(UnityEngine.Object.FindObjectsOfType<S_WaterElement>().Length,
				((List<CombineInstance>)typeof(S_Brick_Manager).GetField("p_waterElementMeshes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager)).Count);

			// Lab 4, level 6: a brick dropped into the acid is eaten tile by tile; the first mouse dies as it falls in
			host = OpenLevel(4, 6);
			TakeBrick(host, "O_NORMAL");
			Drop(host, 6, 1);
			S_Brick brick = Placed(S_Brick.BrickType.NORMAL);
			// At 2.9 seconds all four tiles stand; by 3.2 seconds two have been eaten.
			TestHost.Run(host, "wait 2.9");
			Assert.Equal(4, brick.p_brickTileList.Count);
			TestHost.Run(host, "wait 0.3");
			Assert.Equal(2, brick.p_brickTileList.Count);
			first = Mice()[0];
			Play(host, true);
			TestHost.Until(host, () => first.GetCurrentState() == S_Mouse.MouseState.JUMP_DOWN);
			Assert.Equal(new Vector2(6, 1), first.GetIndexPosition());
			TestHost.Until(host, () => !first, 30);
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_ACID));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RatsWalkLikeMiceKillTheMiceTheyMeetAndDieLikeMice()
		{
			// Lab 3, level 6: the rat walks by the cheese before the mice are let go
			Host host = OpenLevel(3, 6);
			S_Rat rat = Manager.GetRatList().Single();
			HashSet<S_Mouse.MouseState> seen = new HashSet<S_Mouse.MouseState>();
			HashSet<float> places = new HashSet<float>();
			HashSet<S_Mouse.MouseState> walk = new HashSet<S_Mouse.MouseState> { S_Mouse.MouseState.WALK, S_Mouse.MouseState.BEFORE_TURN, S_Mouse.MouseState.TURN };
			// Ends once the rat has stood on five columns and has walked, stopped before turning
			// and turned.
			TestHost.Until(host, () => { seen.Add(rat.GetCurrentState()); places.Add(rat.GetIndexPosition().x); return places.Count == 5 && seen.IsSupersetOf(walk); });

			S_Mouse first = Mice()[0];
			Play(host, true);
			TestHost.Until(host, () => !first);
			Assert.Equal(1, Stat(S_StatsManager.StatTypes.MICE_KILLED_RAT));

			// A brick dropped on it crushes it
			TakeBrick(host, "I_NORMAL");
			TestHost.Until(host, () => rat.GetIndexPosition().x == 10);
			Drop(host, 9, 1);
			TestHost.Until(host, () => !rat, 120);
			Assert.Equal(1, LevelStat(S_StatsManager.StatTypes.RATS_KILLED_BRICK));
			Assert.Empty(Manager.GetRatList());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheMiceCollectTheAnimaStonesAndTheDestroyTokenOnTheirWayAndTheyAreCounted()
		{
			// Lab 2, level 2: two anima stones and a destroy token on the way to the cheese
			Host host = OpenLevel(2, 2);
			// Only the two anima stones are in the star list; the destroy token is not.
			Assert.Equal(2, Manager.GetStarList().Count);
			Assert.Contains("text \"0/2\"", host.Screen());
			TakeBrick(host, "I_NORMAL");
			Drop(host, 8, 1);
			S_Mouse first = Mice()[0];
			Play(host, true);
			TestHost.Until(host, () => first.GetIndexPosition().x == 5);
			// Ten frames let the counter on screen catch up with the pickup.
			host.Frames(10);
			Assert.Single(Manager.GetStarList());
			Assert.Contains("text \"1/2\"", host.Screen());
			TestHost.Until(host, () => first.GetCurrentState() == S_Mouse.MouseState.MOVE_TO_CHEESE);
			Assert.Empty(Manager.GetStarList());
			Assert.Equal(1, Manager.GetDestroyTimes());
			host.Frames(60);
			string screen = host.Screen();
			Assert.Contains("text \"2/2\"", screen);
			Assert.Contains("button DestroyToggle", screen);
			// The destroy count shown after the token is picked up.
			Assert.Contains("text \"1\"", screen);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<S_DestroyCollectible>());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void InDestroyModeTheBrickUnderThePointerIsHighlightedAndDestroyedOnReleaseAndTheChargeIsUsed()
		{
			// Lab 2, level 4: a wall of bricks in the mice's way, one destroy charge
			Host host = OpenLevel(2, 4);
			TestHost.Run(host, "wait 1.5");
			Assert.Contains("text \"1\"", host.Screen());
			S_Brick wall = Placed(S_Brick.BrickType.NORMAL);
			host.Execute("click DestroyToggle");
			Assert.True(Manager.GetDestroyMode());
			PointAt(host, 7, 2);
			host.Frames(2);
			Assert.Same(wall, Manager.GetBrickToDestroyScript());
			// The highlighted brick's tile carries a second material.
			Assert.Equal(2, wall.p_brickTileArray[0].renderer.materials.Length);
			host.Execute("press 0");
			host.Frames(2);
			// The press alone destroys nothing; only the release does.
			Assert.True(wall);
			host.Execute("release 0");
			host.Frames(2);
			Assert.False(wall);
			for (int y = 1; y <= 4; y++) Assert.Null(Cell(7, y));
			Assert.Equal(0, Manager.GetDestroyTimes());
			Assert.False(Manager.GetDestroyMode());
			Assert.Contains("text \"0\"", host.Screen());

			// The way is open
			Play(host, true);
			// The presenter appears only once the level is won.
			TestHost.Until(host, () => UnityEngine.Object.FindObjectOfType<S_BrickPresenter>() != null);	// won: the destroy feature's presenter
			Assert.Equal(3, Manager.GetMouseCount());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
