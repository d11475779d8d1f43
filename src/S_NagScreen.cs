/*
 * Shows a timed, staged prompt. Start hides the button and dialogue renderers and dismisses every
 * panel, then a coroutine brings in the main panel, the first dialogue and finally the buttons.
 * GetMouseCraft destroys the screen at once, while DontGetMouseCraft swaps the first dialogue for
 * the second, then dismisses the rest and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_NagScreen : MonoBehaviour {
	public UIBistateInteractivePanel mainPanel;
	public UIBistateInteractivePanel buttonsPanel;
	public UIBistateInteractivePanel dialoguePanel1;
	public UIBistateInteractivePanel dialoguePanel2;
	public Renderer backgroundRenderer;
	public Renderer button1Renderer;
	public Renderer button2Renderer;
	public Renderer dialogue1Renderer;
	public Renderer dialogue2Renderer;
	public S_GUI_Element nagScreenSpriteScript;

	private void Awake () {
		nagScreenSpriteScript.InitSpriteElement();
	}

	private void Start () {
		button1Renderer.enabled = false;
		button2Renderer.enabled = false;
		dialogue1Renderer.enabled = false;
		dialogue2Renderer.enabled = false;

		mainPanel.Dismiss();
		buttonsPanel.Dismiss();
		dialoguePanel1.Dismiss();
		dialoguePanel2.Dismiss();

		// The staggered waits add up, so the buttons appear 0.5 + 1 + 2 = 3.5 seconds after Start.
		StartCoroutine(ShowNagScreen());
	}

	IEnumerator ShowNagScreen () {
		yield return new WaitForSeconds(0.5f);
		backgroundRenderer.enabled = true;
		mainPanel.BringIn();

		yield return new WaitForSeconds(1.0f);
		dialogue1Renderer.enabled = true;
		dialoguePanel1.BringIn();

		yield return new WaitForSeconds(2);
		button1Renderer.enabled = true;
		button2Renderer.enabled = true;
		buttonsPanel.BringIn();
	}

	private void GetMouseCraft () {
		Destroy(gameObject);
	}

	private void DontGetMouseCraft () {
		StartCoroutine(DismissNagScreen());
	}

	IEnumerator DismissNagScreen () {
		buttonsPanel.Dismiss();
		dialoguePanel1.Dismiss();
		// The half-second wait gives the Dismiss calls above time to run before their objects are
		// destroyed.
		yield return new WaitForSeconds(0.5f);
		Destroy(dialoguePanel1.gameObject);
		Destroy(buttonsPanel.gameObject);

		dialogue2Renderer.enabled = true;
		dialoguePanel2.BringIn();

		yield return new WaitForSeconds(2);
		dialoguePanel2.Dismiss();

		mainPanel.Dismiss();
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}
}
