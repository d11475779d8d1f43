/*
 * Closes the level editor's context type menu when a click lands outside the button that opened
 * it. Enabling the component resets the first-click flag and starts a coroutine that polls the
 * mouse every frame until the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class S_BrickTypesBackground : S_Mono {

	/// <summary>
	/// Lets the left click that opened the menu on its button pass without closing it; only a later
	/// left click on that same button closes the menu.
	/// </summary>
	private bool firstClick = true;

	private IEnumerator CheckForClickOutside() {
		while(enabled) {
		
			if(Input.GetMouseButtonDown(0)) {
				Collider clickedCollider = S_LevelEditor.instance().GetGuiElementColliderFromClick();
				if(!clickedCollider) {
					S_LevelEditor.instance().GetContextTypeMenuParent().SendMessage("SetIdle", SendMessageOptions.DontRequireReceiver);
					S_LevelEditor.instance().HideContextTypeMenu();
				} else {
					Transform buttonTransform = S_LevelEditor.instance().GetContextTypeMenuParent();
					if(buttonTransform) {
						if(buttonTransform.collider == clickedCollider) {
							if(firstClick) {
								firstClick = false;
							}else {
								S_LevelEditor.instance().HideContextTypeMenu();
							}
						}
						else {
							S_LevelEditor.instance().GetContextTypeMenuParent().SendMessage("SetIdle", SendMessageOptions.DontRequireReceiver);
							S_LevelEditor.instance().HideContextTypeMenu();
						}
					} else {
						S_LevelEditor.instance().GetContextTypeMenuParent().SendMessage("SetIdle", SendMessageOptions.DontRequireReceiver);
						S_LevelEditor.instance().HideContextTypeMenu();
					}
				}
			} else if(Input.GetMouseButtonDown(1)) {
				Collider clickedCollider = S_LevelEditor.instance().GetGuiElementColliderFromClick();
				Transform buttonTransform = S_LevelEditor.instance().GetContextTypeMenuParent();
				if(clickedCollider) {
					if(buttonTransform && buttonTransform.collider!=clickedCollider) {
						S_LevelEditor.instance().GetContextTypeMenuParent().SendMessage("SetIdle", SendMessageOptions.DontRequireReceiver);
					}
				}else {
					S_LevelEditor.instance().GetContextTypeMenuParent().SendMessage("SetIdle", SendMessageOptions.DontRequireReceiver);
				}
				S_LevelEditor.instance().HideContextTypeMenu();
			}
			// Yields each frame; GetMouseButtonDown is true only on the frame a press begins, so
			// each press is handled once.
			yield return null;
		}
	}

	void OnEnable() {
		firstClick = true;
		StartCoroutine(CheckForClickOutside());
	}
}
