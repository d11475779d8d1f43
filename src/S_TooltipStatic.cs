/*
 * Fixed-place tooltip: Show writes the label and turns on the label and background, and Hide turns
 * both off unless p_alwaysVisible is set.
 */
using UnityEngine;

public class S_TooltipStatic : MonoBehaviour
{
	[SerializeField]
	private bool p_alwaysVisible;

	[SerializeField]
	private Renderer p_tooltipRenderer;

	[SerializeField]
	private Renderer p_labelRenderer;

	[SerializeField]
	private TextMesh p_label;

	public void Show(string textToShow)
	{
		this.p_label.text = textToShow;
		this.p_labelRenderer.enabled = true;
		this.p_tooltipRenderer.enabled = true;
	}

	public void Hide()
	{
		if (!this.p_alwaysVisible)
		{
			this.p_labelRenderer.enabled = false;
			this.p_tooltipRenderer.enabled = false;
		}
	}
}
