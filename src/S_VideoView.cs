/*
 * Unlocks entries in the video gallery the first time it is enabled. For each button index i, a -1
 * in unlockVideosAfterLevelCompleted unlocks the entry at once. Otherwise the entry unlocks when
 * the save data marks that world and level finished in puzzle mode. Unlocking points the button at
 * PlayVideo i by name and swaps in the unlocked tooltip and localized label.
 */
using UnityEngine;

public class S_VideoView : MonoBehaviour
{
	public UIButton[] videoButtons;
	public S_Tooltip[] buttonsTooltips;
	public S_GUI_TextMeshElement[] videoLabelsScripts;
	public int[] unlockVideosAfterLevelCompleted;
	public int[] unlockVideosAfterWorldCompleted;

	private bool initialized;

	void OnEnable(){
		// The check runs only once, so a level finished later while this object lives unlocks
		// nothing more.
		if(!initialized){
			for(int i = 0; i < videoButtons.Length; i++){
				// All five arrays are indexed by the same i and must be at least as long as
				// videoButtons.
				if(unlockVideosAfterLevelCompleted[i] != -1){
					if(S_SaveManager.instance.IsLevelFinished(unlockVideosAfterWorldCompleted[i], unlockVideosAfterLevelCompleted[i], S_Brick_Manager.GameMode.Puzzle)){
						UnlockVideo(i);
					}
				}else{
					UnlockVideo(i);
				}
			}
			initialized = true;
		}
	}

	private void UnlockVideo(int videoNumber){
		// The button calls its method by name; for example, index 2 becomes "PlayVideo2", which
		// plays CUTSCENE. Only PlayVideo0 to PlayVideo3 are defined here.
		videoButtons[videoNumber].methodToInvoke = "PlayVideo" + videoNumber;
		buttonsTooltips[videoNumber].m_localsKey = "videoUnlockedDesc";
		videoLabelsScripts[videoNumber].localsKey = "video" + videoNumber;
		videoLabelsScripts[videoNumber].textMesh.text = S_Locals.instance.GetCurrentLanguageString("video" + videoNumber);
	}

	private void PlayVideo0(){
		S_MainMenu.instance().GoToVideo();
		S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.PRE_INTRO, "menu", false, true, true);	
	}

	private void PlayVideo1(){
		S_MainMenu.instance().GoToVideo();
		S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.INTRO, "menu", false, true, true);	
	}

	private void PlayVideo2(){
		S_MainMenu.instance().GoToVideo();
		S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.CUTSCENE, "menu", false, true, true);	
	}

	private void PlayVideo3(){
		S_MainMenu.instance().GoToVideo();
		// Index 3 plays OUTRO; NEW_WORLD is not offered in the gallery.
		S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.OUTRO, "menu", false, true, true);	
	}
}
