// The video scenes, built in code: "videoPlayer_ffmpeg" (S_Video_FFMPEG with the movie player, the default) and
// "videoPlayer" (S_Video with a MovieTexture, when S_Settings.useFFmpegVideos is off). One object, which S_Video puts
// under the persistent GUI camera: the video plane (the movie player draws on its renderer and plays its sound through
// its AudioSource), the black fade panel in front of it, the button mapping of the playback (S_InputManager skips the
// video on a key, button or click) and the subtitle prefabs per video type. The videos are
// Resources/VideoTextures/PC/<TYPE>.avi.bytes (the movie player's TextAsset) and <TYPE>.avi (the MovieTexture).
using UnityEngine;

namespace Scenes
{
	public static class VideoScene
	{
		// the subtitles of each video (S_VideoManager.VideoType order): locals key, start and end in seconds from the start
		static readonly (string key, float start, float end)[][] Subtitles = {
			new[] { ("subPreIntro0", 0.3f, 1.8f), ("subPreIntro1", 2f, 3.7f) },
			new[] { ("subIntro0", 0.5f, 2.8f), ("subIntro1", 3f, 5.5f) },
			new[] { ("subCutscene0", 0.4f, 1.9f), ("subCutscene1", 2.1f, 3.7f) },
			new[] { ("subNewWorld0", 0.3f, 2.7f) },
			new[] { ("subOutro0", 0.4f, 2.3f), ("subOutro1", 2.5f, 4.6f) },
		};

		public static void BuildFFmpeg() { Build(true); }
		public static void BuildMovieTexture() { Build(false); }

		static void Build(bool ffmpeg)
		{
			#region VIDEO PLANE
			// a 16:9 video as wide as the screen
			GameObject root = Kit.Layer(Kit.Make("VideoPlayer"), "GUI");
			root.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(Color.white);
			S_GUI_SpriteElement_Simple plane = root.AddComponent<S_GUI_SpriteElement_Simple>();
			plane.sprite = root.AddComponent<SimpleSprite>();
			plane.elementTransform = root.transform;
			plane.basicWidth = 1920f;
			plane.basicHeight = 1080f;
			plane.scaleByFullWidth = true;
			AudioSource audio = root.AddComponent<AudioSource>();
			audio.playOnAwake = false;

			S_Video video;
			if (ffmpeg)
			{
				S_Video_FFMPEG player = root.AddComponent<S_Video_FFMPEG>();
				player.moviePlayerScript = root.AddComponent<MoviePlayer>();
				video = player;
			}
			else video = root.AddComponent<S_Video>();
			video.videoGameObject = root;
			video.videoSpriteScript = plane;
			video.audioSource = audio;
			#endregion

			#region FADE PANEL
			// black over the video: it fades out when the video starts and back in when it is skipped
			GameObject fade = Kit.Make("FadePanel", root.transform, 0f, 0f, -1f);
			fade.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(Color.black);
			video.fadePanel = fade.AddComponent<UIPanel>();
			video.fadeSpriteScript = fade.AddComponent<S_GUI_SpriteElement>();
			video.fadeSpriteScript.sprite = fade.AddComponent<SimpleSprite>();
			video.fadeSpriteScript.sprite.color = Color.black;
			video.fadeSpriteScript.elementTransform = fade.transform;
			video.fadeSpriteScript.setLocal = true;
			video.fadeSpriteScript.fullScreenWidth = true;
			video.fadeSpriteScript.fullScreenHeight = true;
			video.fadeSpriteScript.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_BOTH;
			Fade(video.fadePanel, UIPanelManager.SHOW_MODE.HideWithPreviousState, Color.black, Color.clear, 0.5f);
			Fade(video.fadePanel, UIPanelManager.SHOW_MODE.ShowPrevious, Color.clear, Color.black, 1f);
			#endregion

			#region BUTTON MAPPING
			S_ButtonMapping mapping = root.AddComponent<S_ButtonMapping>();
			mapping.thisMapping = S_ButtonMapping.MappingType.VIDEO_PLAYBACK;
			mapping.uiElements = new Transform[] { root.transform };
			mapping.uiElementsNeighbours = new Transform[4];
			mapping.secondaryUIElementsNeighbours = new Transform[4];
			mapping.thirdlyUIElementsNeighbours = new Transform[4];
			mapping.isSlider = new bool[1];
			video.buttonMappingScript = mapping;
			#endregion

			#region SUBTITLES
			video.subtitlesPrefabs = new GameObject[Subtitles.Length];
			using (Kit.Prefabs())
				for (int type = 0; type < Subtitles.Length; type++)
					video.subtitlesPrefabs[type] = SubtitlesPrefab((S_VideoManager.VideoType)type, Subtitles[type]);
			#endregion
		}

		static void Fade(UIPanel panel, UIPanelManager.SHOW_MODE mode, Color from, Color to, float duration)
		{
			EZTransition transition = panel.GetTransition(mode);
			transition.animationTypes = new EZAnimation.ANIM_TYPE[] { EZAnimation.ANIM_TYPE.FadeSprite };
			transition.animParams[0].color = from;
			transition.animParams[0].color2 = to;
			transition.animParams[0].duration = duration;
		}

		// A line at the bottom of the video (S_Video makes the video sprite its parent sprite), hidden until its time.
		static GameObject SubtitlesPrefab(S_VideoManager.VideoType type, (string key, float start, float end)[] lines)
		{
			TextMesh text = Kit.Text("Subtitles" + type, null, 0f, 0f, "", 1f);
			Kit.Layer(text.gameObject, "GUI");
			text.renderer.enabled = false;
			S_Subtitles subtitles = text.gameObject.AddComponent<S_Subtitles>();
			subtitles.textMeshComponent = text;
			subtitles.localizationKeys = new string[lines.Length];
			subtitles.timeToStart = new float[lines.Length];
			subtitles.timeToEnd = new float[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				subtitles.localizationKeys[i] = lines[i].key;
				subtitles.timeToStart[i] = lines[i].start;
				subtitles.timeToEnd[i] = lines[i].end;
			}
			S_GUI_TextMeshElement element = text.gameObject.AddComponent<S_GUI_TextMeshElement>();
			element.textMesh = text;
			element.elementTransform = text.transform;
			element.basicCharacterSize = 50f;
			element.setLocal = true;
			element.yPosition = -0.8f;
			subtitles.textMeshGuiScript = element;
			return text.gameObject;
		}
	}
}
