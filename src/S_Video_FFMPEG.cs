/*
 * Variant of S_Video that plays through a MoviePlayer component instead of a MovieTexture. It
 * loads the clip as a TextAsset, waits until the player has a source, and takes its audio from
 * this object's AudioSource. Initialization also waits for the video sprite to receive a texture
 * and clamps it before fading in and setting play. Timing uses the player's reported length,
 * teardown unloads the player, and the return to the manager passes no texture to unload.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class S_Video_FFMPEG : S_Video
{
	public MoviePlayer moviePlayerScript;

	public override IEnumerator LoadVideoFromResources(S_VideoManager.VideoType type){
		// Unlike the base path, the name includes ".avi"; for example, INTRO loads
		// "VideoTextures/PC/INTRO.avi".
		moviePlayerScript.Load(Resources.Load("VideoTextures/PC/" + type.ToString() + ".avi", typeof(TextAsset)) as TextAsset, MP.LoadOptions.Default);
		while(moviePlayerScript.source == null){
			yield return new WaitForEndOfFrame();
		}
		LoadSubtitles(type);
		// Replaces the inspector-assigned audioSource with the AudioSource on this GameObject.
		audioSource = audio;
	}

	protected override IEnumerator InitVideo()
	{
		StartCoroutine(LoadVideoFromResources(S_VideoManager.instance().GetCurrentVideoType()));
		transform.parent = S_GUICamera_MouseCraft.instance().GetTransform();
		transform.localPosition = new Vector3(0, 0, 40);
		audioSource.volume = 0;
		
		fadeSpriteScript.InitSpriteElement();
		videoSpriteScript = videoGameObject.GetComponent<S_GUI_SpriteElement_Simple>();
		videoSpriteScript.InitSpriteElement();
		
		while(!fadeSpriteScript.IsInititated() || !videoSpriteScript.IsInititated()) 
		{
			yield return new WaitForEndOfFrame();
		}
        if (subtitlesTextMeshScript)
        {
            subtitlesTextMeshScript.parentSprite = videoSpriteScript.sprite;
            subtitlesTextMeshScript.InitSpriteElement();
        }

		S_LevelLoader levelLoaderScript = S_LevelLoader.instance();
		while(levelLoaderScript.LoadingScene){
			yield return new WaitForEndOfFrame();
		}

		// Polls until the video sprite's material has a texture, because the wrap setting below
		// needs one.
		while(videoSpriteScript.renderer.material.mainTexture == null){
			yield return new WaitForEndOfFrame();
		}

		// Clamping stops samples at the edges from wrapping to the opposite side of the frame.
		videoSpriteScript.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

		levelLoaderScript.HideLoadingPanel();
		if(fadePanel.gameObject.activeSelf)
			fadePanel.StartTransition(UIPanelManager.SHOW_MODE.HideWithPreviousState);
		yield return new WaitForSeconds(0.5f);
		
		if (subtitlesScript)
		{
			subtitlesScript.StartWaitForSubs();
		}
		
		// Playback starts by setting the player's flag, rather than by calling Play as the base
		// class does.
		moviePlayerScript.play = true;
		
		HOTween.To(audioSource, 0.5f, new TweenParms().Prop("volume", S_Settings.Instance.GetMusicVolume()).Ease(EaseType.Linear));
		StartCoroutine(WaitForVideoEnd());
		
	}

	protected override IEnumerator WaitForVideoEnd()
	{
		// The end is timed from the player's reported length in seconds.
		yield return new WaitForSeconds(moviePlayerScript.lengthSeconds);
		StartCoroutine(EndVideo());
	}

	public override void UnloadAndDestroy(){
		// The player is unloaded before its GameObject is destroyed.
		moviePlayerScript.Unload();
		Destroy(this.gameObject);
	}

	protected override IEnumerator EndVideo()
	{        
		if(videoEnded){
			yield break;
		}
		videoEnded = true;		
		
		if (videoSkipped)
		{
			if (subtitlesScript)
			{
				subtitlesScript.StopSubtitles();
			}
			HOTween.To(audioSource, 1, new TweenParms().Prop("volume", 0).Ease(EaseType.Linear));
			fadePanel.gameObject.SetActive(true);
			fadePanel.StartTransition(UIPanelManager.SHOW_MODE.ShowPrevious);
			yield return new WaitForSeconds(1.5f);
		}	
		yield return new WaitForSeconds(0.25f);
		transform.parent = null;
		// No texture is passed, so the manager's asset unload steps are skipped.
		S_VideoManager.instance().ReturnFromVideo();
	}
}
