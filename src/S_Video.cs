/*
 * Plays a movie texture with its audio and optional subtitles under the GUI camera, then hands
 * control back to S_VideoManager. Awake registers with the manager and starts InitVideo. InitVideo
 * loads the clip, waits for both sprite elements and any scene load, fades in, starts playback and
 * sets a timer for the clip's duration. EndVideo runs once, whether reached by the timer or by
 * SkipVideo; on a skip it first stops subtitles, fades the audio out and shows the fade panel.
 * Subclasses override loading, initialization, end timing and teardown.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class S_Video : MonoBehaviour
{
	public GameObject[] subtitlesPrefabs;
	public UIPanel fadePanel;
	public S_ButtonMapping buttonMappingScript;
	public S_GUI_SpriteElement fadeSpriteScript;
	public GameObject videoGameObject;
	public S_GUI_SpriteElement_Simple videoSpriteScript;
	public AudioSource audioSource;

	protected S_Subtitles subtitlesScript;
	protected S_GUI_TextMeshElement subtitlesTextMeshScript;
	protected bool videoEnded;
	protected bool useFadeScreen;
    protected bool videoSkipped;
	private MovieTexture videoTexture;

	void Awake ()
	{
		// Registering lets the manager's SkipVideo and DestroyCurrentVideo reach this instance.
		S_VideoManager.instance().SetCurrentVideo(this);
		// When the fade screen is off, the panel is deactivated, which also makes InitVideo skip
		// its fade-out transition through the activeSelf check.
		useFadeScreen = S_VideoManager.instance().GetShowFadeScreen();
		buttonMappingScript.SetThisButtonMapping();
		if(!useFadeScreen){
			fadePanel.gameObject.SetActive(false);
		}
		StartCoroutine(InitVideo());
	}
	
    public virtual IEnumerator LoadVideoFromResources(S_VideoManager.VideoType type){
			// The path is built from the enum name; for example, INTRO loads
			// "VideoTextures/PC/INTRO".
			videoTexture = Resources.Load("VideoTextures/PC/" + type.ToString(), typeof(MovieTexture)) as MovieTexture;
			while(videoTexture == null){
				yield return new WaitForEndOfFrame();
			}
			videoGameObject.renderer.material.mainTexture = videoTexture;
			audioSource.clip = videoTexture.audioClip;
			LoadSubtitles(type);
	}

    protected void LoadSubtitles(S_VideoManager.VideoType type)
    {
        // Prefabs are indexed by the enum's numeric value, so the array needs a slot for each type
        // played; a null slot means no subtitles.
        if (subtitlesPrefabs[(int)type] == null)
        {
            return;
        }

        GameObject subtitlesGameObject = Instantiate(subtitlesPrefabs[(int)type]) as GameObject;
        // The subtitles sit at the video object's origin, so they move with it.
        subtitlesGameObject.transform.parent = videoGameObject.transform;
        subtitlesGameObject.transform.localPosition = Vector3.zero;
        subtitlesScript = subtitlesGameObject.GetComponent<S_Subtitles>();
        subtitlesTextMeshScript = subtitlesGameObject.GetComponent<S_GUI_TextMeshElement>();
    }

	protected virtual IEnumerator InitVideo()
	{
		// Loading runs as its own coroutine alongside the rest of this method.
		StartCoroutine(LoadVideoFromResources(S_VideoManager.instance().GetCurrentVideoType()));
		transform.parent = S_GUICamera_MouseCraft.instance().GetTransform();
		transform.localPosition = new Vector3(0, 0, 40);
		// Volume starts at zero and is tweened up to the music volume once playback begins.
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
		// The loading panel is hidden only after any pending scene load has finished.
		while(levelLoaderScript.LoadingScene){
			yield return new WaitForEndOfFrame();
		}
		levelLoaderScript.HideLoadingPanel();
		if(fadePanel.gameObject.activeSelf)
			fadePanel.StartTransition(UIPanelManager.SHOW_MODE.HideWithPreviousState);
		// Gives the fade transition half a second before playback starts.
		yield return new WaitForSeconds(0.5f);

        if (subtitlesScript)
        {
            subtitlesScript.StartWaitForSubs();
        }

		videoTexture.Play();
		audioSource.Play();
		
		HOTween.To(audioSource, 0.5f, new TweenParms().Prop("volume", S_Settings.Instance.GetMusicVolume()).Ease(EaseType.Linear));
		StartCoroutine(WaitForVideoEnd());
	}

    public void SkipVideo()
    {
        // Guards against repeated skips, which would otherwise play the toggle sound and start
        // EndVideo again.
        if (videoSkipped)
        {
            return;
        }
        if(AudioController.IsPlaying("LabComplete")) {
			AudioController.Stop("LabComplete", 0.5f);
		}
		AudioController.Play ("ToggleOff");
        videoSkipped = true;
        StartCoroutine(EndVideo());
    }

	protected virtual IEnumerator WaitForVideoEnd()
	{
		// The end is timed from the clip's duration, not from any playback state.
		yield return new WaitForSeconds(videoTexture.duration);
		StartCoroutine(EndVideo());
	}

	public virtual void UnloadAndDestroy(){
		Destroy(this.gameObject);
	}

	protected virtual IEnumerator EndVideo()
	{        
		// Both the timer and a skip can call this. Only the first call proceeds; for example,
		// after a skip at 10 s of a 30 s clip, the timer's call at 30 s returns at once if the
		// object still exists.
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
			// Waits longer than the 1-second audio fade before returning.
			yield return new WaitForSeconds(1.5f);
		}	
		yield return new WaitForSeconds(0.25f);
		// The object is detached from the GUI camera before the manager takes over, and the
		// texture is passed so the manager can unload it.
		transform.parent = null;
		S_VideoManager.instance().ReturnFromVideo(videoTexture);
	}
}
