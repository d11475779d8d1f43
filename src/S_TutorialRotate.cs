/*
 * Tutorial step that waits each frame until the brick in hand reports a rotation index other than
 * zero, then moves the screen to the last path position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_TutorialRotate : S_Tutorial
{
		private bool rightClickPushed;

		public override IEnumerator UpdateCoroutine()
		{
				S_Brick_Manager brickManagerScript = S_Brick_Manager.instance();
				while (!rightClickPushed) {
						// The null check keeps the loop waiting while no brick is held.
						if (brickManagerScript.BrickInHandScript != null && brickManagerScript.BrickInHandScript.GetRealRotationEnumIndex() != 0) {
								rightClickPushed = true;
						}
						yield return StartCoroutine(WaitForFrameEnd());
				}

				screenScript.GoToLastPathPosition();
		}
}
