/*
 * Scripted opening tutorial. It hides the tools panel, plays timed hint steps, and waits for the
 * cheese to come out, giving the player two 4-second windows before forcing it. Then it reveals
 * the panels, brings the bricks, and loops until the held brick is placed across columns 8 and 9.
 * Until that happens, it points at the undo button and, once the level state changes, replays the
 * placement hints.
 */
using UnityEngine;
using System.Collections;

public class S_TutorialStart : S_Tutorial
{
		private bool goAfterClickStep;
		private bool isEnded;

		/// <summary>
		/// Hides the tools panel before the base start runs; the sequence reveals it again later.
		/// </summary>
		protected override IEnumerator Start()
		{
				S_Brick_Manager.instance().HideToolsPanel();
				yield return StartCoroutine(base.Start());
		}

		/// <summary>
		/// Waits up to time seconds and ends early once the cheese is out. Only in that early case
		/// does it set goAfterClickStep and move the path position by pathModifier.
		/// </summary>
		private IEnumerator WaitForNextStep(float time, int pathModifier)
		{
				float waitTime = 0;
				S_Cheese cheeseScript = S_Cheese.instance();
				// If the cheese is already out, the loop body never runs and the early-exit branch
				// fires at once.
				while (waitTime < time && !cheeseScript.p_cheeseOut) {
						yield return StartCoroutine(WaitForFrameEnd());
						waitTime += Time.deltaTime;
				}

				if (cheeseScript.p_cheeseOut) {
						goAfterClickStep = true;
						screenScript.ChangePathPosition(pathModifier);
				}
		}

		public override IEnumerator UpdateCoroutine()
		{
				S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
				screenScript.SetAnimating(false);
				yield return StartCoroutine(WaitForTime(2.5f));
				screenScript.SetNextFrame();
				yield return StartCoroutine(WaitForTime(2));
				screenScript.SetWaitTime(1f);
				screenScript.GoToNextPathPosition(0);
				yield return StartCoroutine(WaitForNextStep(4f, 2));
				// If the player did not bring out the cheese within 4 seconds, the tutorial
				// advances one path step and plays the cheese animation itself.
				if (!goAfterClickStep) {
						screenScript.GoToNextPathPosition(0);
						S_Cheese.instance().GetAnimation().Play("cheeseOut");
				}
                brickManagerScript.RevealToolsPanel();
                brickManagerScript.RevealMiniMapPanel();
				if (!goAfterClickStep) {
						// A second 4-second window. If it also passes without the cheese out, the
						// cheese is hidden and path slot 3 is aimed at the play button.
						yield return StartCoroutine(WaitForNextStep(4f, 1));
						if (!goAfterClickStep) {
								S_Cheese.instance().HideCheese();
								screenScript.SetPathPosition(3, GetPlayButtonPosition());
								screenScript.GoToNextPathPosition(0);
						}
                        // Whichever branch ran, the sequence cannot go on until the cheese is out.
                        while (!S_Cheese.instance().p_cheeseOut)
                        {
                            yield return StartCoroutine(WaitForFrameEnd());
                        }
				}
				screenScript.GoToNextPathPosition(0);
				yield return StartCoroutine(WaitForTime(8));
                yield return StartCoroutine(S_BrickHolder.instance().BringBricks());
        
				// This is started rather than yielded, so UpdateCoroutine finishes here while the
				// placement check keeps running on its own.
				StartCoroutine(WaitForGoodBrickPlacement(brickManagerScript));
		}

		private IEnumerator WaitForGoodBrickPlacement(S_Brick_Manager brickManagerScript)
		{
				screenScript.GoToNextPathPosition(0);
				screenScript.SetWaitTime(1.5f);
				while (!brickManagerScript.IsBrickInHand()) {
						yield return StartCoroutine(WaitForFrameEnd());
				}

				// The brick is captured at pickup, so the tile check below inspects that brick
				// even after it is placed.
				S_Brick actualBrick = brickManagerScript.BrickInHandScript;
				screenScript.GoToNextPathPosition(0);
				while (!brickManagerScript.IsActiveArrayContainingBricks()) {
						yield return StartCoroutine(WaitForFrameEnd());
				}
				yield return StartCoroutine(WaitForTime(0.5f));
				bool coversCell8 = false;
				bool coversCell9 = false;
				// The placement counts only if the brick has tiles in both column 8 and column 9.
				// For example, tiles at x 7 and 8 fail.
				foreach (S_BrickTile tile in actualBrick.p_brickTileArray) {
						if (tile.GetArrayIndex().x == 8)
								coversCell8 = true;
						else if (tile.GetArrayIndex().x == 9)
								coversCell9 = true;
				}
				if (coversCell8 && coversCell9) {
						screenScript.GoToLastPathPosition();
				} else {
						screenScript.GoToPosition(GetUndoButtonPosition(), -22.5f, 1f, Holoville.HOTween.EaseType.EaseInOutBack, screenScript.SlowDownPropeller, true);
						// Waits while the level state count is still 1, that is, until the player
						// acts on the undo hint.
						while (brickManagerScript.GetLevelStateCount() == 1) {
								yield return StartCoroutine(WaitForFrameEnd());
						}
						// Steps the path back two places so the restarted check replays its two
						// GoToNextPathPosition hints.
						screenScript.ChangePathPosition(-2);
						yield return StartCoroutine(WaitForFrameEnd());
						// Repeats the whole check in a fresh coroutine until a placement passes.
						StartCoroutine(WaitForGoodBrickPlacement(brickManagerScript));
				}
		}
}
