/*
 * Tutorial step that polls once per frame until any mouse's grid x index is 11 or more, then moves
 * the screen to the last path position. The target column is fixed here rather than set in the
 * inspector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialVoltage : S_Tutorial
{
		public override IEnumerator UpdateCoroutine()
		{
				S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
				List<S_Mouse> miceList = new List<S_Mouse>();
				miceList = brickManagerScript.GetMouseList();
				bool oneOfMiceReachedPoint = false;
				while (!oneOfMiceReachedPoint) {
						foreach (S_Mouse mouse in miceList) {							
							if (mouse.GetIndexPosition().x >= 11) {
									oneOfMiceReachedPoint = true;
									break;
							}
						}
						// The scan resumes one frame later, so it runs once per frame until a
						// mouse qualifies.
						yield return StartCoroutine(WaitForFrameEnd());
				}

				screenScript.GoToLastPathPosition();
		}
}
