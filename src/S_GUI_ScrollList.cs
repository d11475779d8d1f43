/*
 * Scales a scroll list's viewable area by multiplying its base width and height by the ratio.
 */
using UnityEngine;

public class S_GUI_ScrollList : S_GUI_Element
{
	public float m_basicViewWidth;
	public float m_basicViewHeight;

	public UIScrollList m_scrollList;
	
	public override void SetScale(float ratio)
	{
		m_scrollList.viewableArea.x = m_basicViewWidth * ratio;
		m_scrollList.viewableArea.y = m_basicViewHeight * ratio;
	}
}
