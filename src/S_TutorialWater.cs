/*
 * Two-phase tutorial step. It first waits until a mouse is at column 8 or beyond and not in the
 * ON_REEL state, then advances the screen path one step. Next it waits until a mouse reaches
 * column 15, pauses two seconds, and moves to the last path position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialWater : S_Tutorial
{
		public override IEnumerator UpdateCoroutine()
		{
				List<S_Mouse> miceList = new List<S_Mouse>();
				miceList = S_Brick_Manager.instance().GetMouseList();
				bool oneOfMiceReachedPoint = false;
				while (!oneOfMiceReachedPoint) {
						foreach (S_Mouse mouse in miceList) {
								// A mouse on a reel does not end the first phase, even at column
								// 9.
								if (mouse.GetIndexPosition().x >= 8 && mouse.GetCurrentState() != S_Mouse.MouseState.ON_REEL) {
										oneOfMiceReachedPoint = true;
										break;
								}
						}
						yield return StartCoroutine(WaitForFrameEnd());
				}

				screenScript.GoToNextPathPosition(0);
				// The flag is reused, so it must be cleared before the second wait or that loop
				// would be skipped.
				oneOfMiceReachedPoint = false;
				while (!oneOfMiceReachedPoint) {
						foreach (S_Mouse mouse in miceList) {							
							if (mouse.GetIndexPosition().x >= 15) {
									oneOfMiceReachedPoint = true;
									break;
							}
						}
						yield return StartCoroutine(WaitForFrameEnd());
				}
				yield return StartCoroutine(WaitForTime(2));
				screenScript.GoToLastPathPosition();
		}
}
