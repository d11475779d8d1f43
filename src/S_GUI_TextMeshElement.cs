/*
 * Scales and localizes a TextMesh label for the GUI, and can resize its parent's box collider to
 * fit the rendered text. SetScale multiplies the base character size by the screen ratio and a
 * per-key font factor from S_Locals, refreshes the localized text, then fits the collider.
 */
using UnityEngine;


public class S_GUI_TextMeshElement : S_GUI_Element {
	
	public float 			basicCharacterSize;
	public TextMesh 		textMesh;

	public bool				useLocals;
	public string			localsKey;

	public bool				adjustParentCollider;


	public override void SetScale(float ratio) {

		S_Locals locals = S_Locals.instance;

		// Elements marked not to scale, or with no positive base size, keep their current size and
		// text.
		if (scaleType==GUIScaleType.NOT_SCALE || basicCharacterSize<=0) {
			return;
		}


		textMesh.characterSize = basicCharacterSize * ratio * locals.GetFontModificator(localsKey);

		SetLocalizedText(locals);

		if (adjustParentCollider) {
			BoxCollider 	boxCollider = transform.parent.collider as BoxCollider;
			
			boxCollider.size = textMesh.renderer.bounds.size;

			Vector3 	center = Vector3.zero;

			// Shifts the collider centre from the anchor point to the middle of the text; e.g.
			// with UpperLeft and bounds 4 by 1, the centre becomes (2, -0.5).
			switch(textMesh.anchor) {
			case TextAnchor.LowerCenter:
				center.y = textMesh.renderer.bounds.size.y/2;
				break;
			case TextAnchor.UpperCenter:
				center.y = -textMesh.renderer.bounds.size.y/2;
				break;
			case TextAnchor.MiddleCenter:
				center = Vector3.zero;
				break;
			case TextAnchor.UpperLeft:
				center.x = textMesh.renderer.bounds.size.x/2;
				center.y = -textMesh.renderer.bounds.size.y/2;
				break;
			case TextAnchor.MiddleLeft:
				center.x = textMesh.renderer.bounds.size.x/2;
				break;
			case TextAnchor.LowerLeft:
				center.x = textMesh.renderer.bounds.size.x/2;
				center.y = textMesh.renderer.bounds.size.y/2;
				break;
			case TextAnchor.UpperRight:
				center.y = -textMesh.renderer.bounds.size.y/2;
				center.x = -textMesh.renderer.bounds.size.x/2;
				break;
			case TextAnchor.MiddleRight:
				center.x = -textMesh.renderer.bounds.size.x/2;
				break;
			case TextAnchor.LowerRight:
				center.y = textMesh.renderer.bounds.size.y/2;
				center.x = -textMesh.renderer.bounds.size.x/2;
				break;
			}

			boxCollider.center = center;
		}
	}

	public void SetLocalizedText(S_Locals localsScript = null) {
		if (localsScript==null) {
			localsScript = S_Locals.instance;
		}

		if (useLocals) {
			textMesh.text = localsScript.GetCurrentLanguageString(localsKey);
		}
	}

	public void SetLocalizedTextAndResize() {

		S_Locals locals = S_Locals.instance;

		if (useLocals) {
			textMesh.text = locals.GetCurrentLanguageString(localsKey);
		}

		// Scales the current character size rather than the base one, so repeated calls compound
		// the language and key factors.
		textMesh.characterSize *= locals.GetCurrentLanguageFontModificator() * locals.GetFontModificator(localsKey);

	}

}
