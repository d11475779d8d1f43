/*
 * Persistent single instance that starts video playback and decides where to go when it ends. The
 * three play methods record the video type, the fade flag and the exit target, then load the
 * player scene. The exit target is a scene name, a world and level pair, or neither for additive
 * same-scene play. The S_Video in that scene reads these back through the getters and calls
 * ReturnFromVideo when done. ReturnFromVideo loads the target or, with no target, destroys the
 * video and sets the GUI camera to clear depth only.
 */
using UnityEngine;

public class S_VideoManager : MonoBehaviour
{
    private float[] videoLength;
    private string sceneToReturnTo = string.Empty;
    private bool showFadeScreen;
    /// <summary>
    /// (-1, -1) means no level to load; ReturnFromVideo tests only the x component.
    /// </summary>
    private Vector2 worldAndLevelToLoad = new Vector2(-1, -1);
    private VideoType currentVideoType;

    public enum VideoType
    {
        PRE_INTRO = 0,
        INTRO,
        CUTSCENE,
        NEW_WORLD,
        OUTRO,
    }


    private static S_VideoManager Instance;
    private S_Video currentVideo;
    private bool isPlayingMovie;
    private bool destroyOnExit = true;

    private string videoSceneName;

    void Awake()
    {
        // A second instance destroys itself; the first survives scene loads and is what instance()
        // returns.
        if (Instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }

				// The player scene name is chosen from the settings flag, which also decides
				// whether the MovieTexture or the FFmpeg player scene is used.
				if(S_Settings.Instance.useFFmpegVideos){
						videoSceneName = "videoPlayer_ffmpeg";
				}else{
						videoSceneName = "videoPlayer";
				}

    }

    /// <summary>
    /// The scene is loaded additively, so the current scene stays. The empty return scene and
    /// negative level send ReturnFromVideo down its in-place cleanup branch.
    /// </summary>
    public void PlayVideoOnSameScene(VideoType videoType)
    {
        destroyOnExit = true;
        isPlayingMovie = true;
        sceneToReturnTo = string.Empty;
        S_CursorManager.instance().HideCursor();
				Application.LoadLevelAdditiveAsync(videoSceneName);
        worldAndLevelToLoad = new Vector2(-1, -1);
        showFadeScreen = false;
        currentVideoType = videoType;
    }

    public void PlayVideo(VideoType videoType, string _sceneToReturnTo, bool fadeScreen = false, bool bringLoadingPanel = true, bool _destroyOnExit = true)
    {
        destroyOnExit = _destroyOnExit;
        isPlayingMovie = true;
        S_CursorManager.instance().HideCursor();
				S_LevelLoader.instance().LoadScene(videoSceneName, "menu", bringLoadingPanel);
        sceneToReturnTo = _sceneToReturnTo;
        worldAndLevelToLoad = new Vector2(-1, -1);
        showFadeScreen = fadeScreen;
        currentVideoType = videoType;
    }

    /// <summary>
    /// The pair is loaded in play mode on return; for example, (2, 5) calls LoadPremadeLevel with
    /// world 2 and level 5.
    /// </summary>
    public void PlayVideoAndGoToLevel(VideoType videoType, Vector2 worldAndLevel, bool fadeScreen = false, bool bringLoadingPanel = true, bool _destroyOnExit = true)
    {
        destroyOnExit = _destroyOnExit;
        S_CursorManager.instance().HideCursor();
				S_LevelLoader.instance().LoadScene(videoSceneName, "menu", bringLoadingPanel);
        sceneToReturnTo = string.Empty;
        worldAndLevelToLoad = worldAndLevel;
        showFadeScreen = fadeScreen;
        currentVideoType = videoType;
    }

    public void ReturnFromVideo(MovieTexture videoToUnload = null)
    {
        S_CursorManager.instance().ShowCursor();
        // A return scene takes precedence, then a level pair, then in-place cleanup.
        if (sceneToReturnTo.Equals(string.Empty))
        {
            if (worldAndLevelToLoad.x < 0)
            {
                DestroyCurrentVideo();
                S_GUICamera_MouseCraft.instance().orthoCamera.clearFlags = CameraClearFlags.Depth;
                if (videoToUnload != null)
                    Resources.UnloadAsset(videoToUnload);
                // In-place playback always destroys the video and returns here, whatever
                // destroyOnExit holds.
                return;
            }
            else
            {
                S_LevelLoader.instance().LoadPremadeLevel((int)worldAndLevelToLoad.x, (int)worldAndLevelToLoad.y, S_LevelLoader.LoadType.PLAY);
            }
        }
        else
        {
            // NEW_WORLD returns pass false as the last LoadScene argument, the position that
            // carries bringLoadingPanel in the play methods; all other types pass true.
            if (currentVideoType == VideoType.NEW_WORLD)
            {
                S_LevelLoader.instance().LoadScene(sceneToReturnTo,videoSceneName, false);
            }
            else
            {
				S_LevelLoader.instance().LoadScene(sceneToReturnTo,videoSceneName, true);        
            }
        }
        // With destroyOnExit false, the video object is left alive after a scene or level load.
        if (destroyOnExit)
        {
            DestroyCurrentVideo();
        }        
        // The FFmpeg player calls with no argument, so nothing is unloaded here for it.
        if (videoToUnload != null)
        {            
            Resources.UnloadAsset(videoToUnload);
        }
    }

    public void DestroyCurrentVideo()
    {
        isPlayingMovie = false;
        // Unity's object checks treat destroyed objects as false; the reference is cleared either
        // way.
        if (currentVideo)
        {
            if (currentVideo.gameObject)
            {
                currentVideo.UnloadAndDestroy();
            }
            currentVideo = null;
        }
    }

    public void SkipVideo()
    {
        // Forwards to the registered video, whose own guard ignores repeated skips.
        currentVideo.SkipVideo();
    }

    public static S_VideoManager instance()
    {
        return Instance;
    }

    public string GetSceneToReturnTo()
    {
        return sceneToReturnTo;
    }

    public bool GetShowFadeScreen()
    {
        return showFadeScreen;
    }

    public VideoType GetCurrentVideoType()
    {
        return currentVideoType;
    }

    public bool GetIsPlayingMovie()
    {
        return isPlayingMovie;
    }

    public void SetIsPlayingMovie(bool _valueToSet)
    {
        isPlayingMovie = _valueToSet;
    }

    public void SetCurrentVideo(S_Video videoScript)
    {
        currentVideo = videoScript;
    }
}
