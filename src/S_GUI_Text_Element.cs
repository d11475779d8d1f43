/*
 * Scales and localizes a SpriteText label as a GUI element. SetScale sets the character size from
 * the base size and ratio, also scales any positive maximum width, and hides the label if the
 * element starts hidden; ResetFontSize reapplies the base size with the manager's width or height
 * ratio.
 */
using UnityEngine;

public class S_GUI_Text_Element : S_GUI_Element {

	public float 			basicFontSize;

	public SpriteText 		textLabel;

	public bool				useLocals;
	public string			localsKey;

	public override void SetScale(float ratio) {

		textLabel.SetCharacterSize(basicFontSize * ratio);

		SetLocalizedText();

		if (textLabel.maxWidth > 0) {
			textLabel.maxWidth *= ratio;
		}

		if (hideAtStart) {
			textLabel.Hide(true);
		}
	}

	public override void SetRenderCamera(Camera renderCamera) {
		textLabel.renderCamera = renderCamera;
	}

	public void ResetFontSize() {
		if (scaleType==GUIScaleType.SCALE_BY_WIDTH) {
			textLabel.SetCharacterSize(basicFontSize * S_GUIManager.instance().widthRatio);
		}else {
			textLabel.SetCharacterSize(basicFontSize * S_GUIManager.instance().heightRatio);
		}
	}

	public void SetLocalizedText() {
		if (useLocals) {
			textLabel.Text = S_Locals.instance.GetCurrentLanguageString(localsKey);
		}
	}
}
