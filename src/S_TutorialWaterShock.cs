/*
 * Two-phase tutorial step with inspector-set thresholds. Each frame it checks whether any mouse's
 * grid x index has reached x1PositionToReach, then advances the screen path one step. It then
 * waits the same way for x2PositionToReach before moving to the last path position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialWaterShock : S_Tutorial
{
		public int x1PositionToReach;
		public int x2PositionToReach;

		public override IEnumerator UpdateCoroutine()
		{
				List<S_Mouse> miceList = new List<S_Mouse>();
				miceList = S_Brick_Manager.instance().GetMouseList();
				bool oneOfMiceReachedPoint = false;
				while (!oneOfMiceReachedPoint) {
						foreach (S_Mouse mouse in miceList) {
								if (mouse.GetIndexPosition().x >= x1PositionToReach) {
										oneOfMiceReachedPoint = true;
										break;
								}
						}
						yield return StartCoroutine(WaitForFrameEnd());
				}

				screenScript.GoToNextPathPosition(0);
				// The flag is cleared so the second loop actually waits; the same mouse list is
				// scanned again.
				oneOfMiceReachedPoint = false;
				// If x2PositionToReach is not above x1PositionToReach, a mouse may already meet
				// it, and this loop ends after one frame.
				while (!oneOfMiceReachedPoint) {
						foreach (S_Mouse mouse in miceList) {
								if (mouse.GetIndexPosition().x >= x2PositionToReach) {
										oneOfMiceReachedPoint = true;
										break;
								}
						}
						yield return StartCoroutine(WaitForFrameEnd());
				}
				screenScript.GoToLastPathPosition();
		}
}
