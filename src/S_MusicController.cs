using UnityEngine;
using System.Collections;

/// <summary>
/// The music of a level, played through the AudioController as music (one at a time, cross-faded).
/// A puzzle level has a calm music while the player builds and a livelier one once the cheese is out;
/// an undo before the start or a restart brings the calm one back. The end of a level plays a short piece
/// for the win or the loss, then the calm music again. The arcade mode has its own music, which plays
/// its end before the end panels show.
/// </summary>
public class S_MusicController : MonoBehaviour
{
	#region Music ids
	private const string PUZZLE_MUSIC = "LevelPuzzle";
	private const string PUZZLE_CHEESE_OUT_MUSIC = "LevelPuzzleCheeseOut";
	private const string ARCADE_MUSIC = "LevelArcade";
	private const string ARCADE_END_MUSIC = "LevelArcadeEnd";
	private const string LEVEL_WON_MUSIC = "LevelWon";
	private const string LEVEL_LOST_MUSIC = "LevelLost";
	#endregion

	#region Public variables
	public float crossFadeTime = 1f;
	public float restartFadeTime = 0.5f;
	public float levelEndFadeTime = 0.5f;
	// The arcade end never keeps the end panels waiting longer than this (real seconds)
	public float maxArcadeEndTime = 30f;
	#endregion

	#region Private variables
	private static S_MusicController Instance;

	private S_Brick_Manager.GameMode p_gameMode = S_Brick_Manager.GameMode.Puzzle;
	private bool p_cheeseOutMusic;
	private bool p_levelEnded;
	private bool p_playingArcadeEnd;
	private bool p_musicFadedOut;
	private string p_currentMusicId = "";
	// Every new level, end or clear stops what the one before still had to do
	private int p_musicIndex;
	#endregion

	#region Init
	private void Awake()
	{
		// The first controller stays; a later one removes only its own component, not its game
		// object.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	public static S_MusicController instance()
	{
		return Instance;
	}

	/// <summary>
	/// The level is loaded: its music plays (it goes on if it is already playing).
	/// </summary>
	public void InitGame(S_Brick_Manager.GameMode gameMode, bool repeat)
	{
		// Raising the index ends a LevelEndedCoroutine still waiting, so it cannot switch the
		// music afterwards.
		p_musicIndex++;
		p_gameMode = gameMode;
		p_cheeseOutMusic = false;
		p_levelEnded = false;
		p_playingArcadeEnd = false;

		float fadeTime = repeat ? restartFadeTime : crossFadeTime;
		PlayMusic(GetLevelMusicId(), fadeTime, fadeTime);
	}

	/// <summary>
	/// The level is being cleared (restart or next level): back to the music before the start.
	/// </summary>
	public IEnumerator Clear(bool repeat)
	{
		p_musicIndex++;
		p_cheeseOutMusic = false;
		p_levelEnded = false;
		p_playingArcadeEnd = false;

		float fadeTime = repeat ? restartFadeTime : crossFadeTime;
		PlayMusic(GetLevelMusicId(), fadeTime, fadeTime);
		// The coroutine lasts as long as the fade, so a caller yielding it waits for the fade.
		yield return new WaitForSeconds(fadeTime);
	}
	#endregion

	#region Cheese
	/// <summary>
	/// The Play button was pressed (S_Cheese.PutCheese): the mice run to a livelier music.
	/// </summary>
	public void CheeseOut()
	{
		// Only once per puzzle run, and never after the level ended.
		if (p_gameMode != S_Brick_Manager.GameMode.Puzzle || p_cheeseOutMusic || p_levelEnded)
		{
			return;
		}
		p_cheeseOutMusic = true;
		PlayMusic(GetLevelMusicId(), crossFadeTime, crossFadeTime);
	}

	/// <summary>
	/// An undo put the cheese back: the music before the start comes back.
	/// </summary>
	public IEnumerator UndidCheeseOut()
	{
		if (!p_cheeseOutMusic || p_levelEnded)
		{
			yield break;
		}
		p_cheeseOutMusic = false;
		PlayMusic(GetLevelMusicId(), crossFadeTime, crossFadeTime);
		yield return new WaitForSeconds(crossFadeTime);
	}
	#endregion

	#region Level end
	public IEnumerator LevelEndedCoroutine(bool success)
	{
		p_musicIndex++;
		// Any later InitGame, Clear or level end raises p_musicIndex; comparing with this copy
		// tells the coroutine it has been overtaken.
		int musicIndex = p_musicIndex;
		p_levelEnded = true;

		if (p_gameMode == S_Brick_Manager.GameMode.Arcade)
		{
			// The end panels wait until the arcade music has played its end
			p_playingArcadeEnd = true;
			AudioObject arcadeEnd = PlayMusic(ARCADE_END_MUSIC, crossFadeTime, crossFadeTime);
			// Real time, unaffected by Time.timeScale.
			float startTime = Time.realtimeSinceStartup;
			// The loop also ends at once if no music could be played.
			while (musicIndex == p_musicIndex && arcadeEnd != null && arcadeEnd.IsPlaying()
			       && Time.realtimeSinceStartup - startTime < maxArcadeEndTime)
			{
				yield return null;
			}
			if (musicIndex == p_musicIndex)
			{
				p_playingArcadeEnd = false;
			}
		}
		else
		{
			// A fade-in of 0 starts the end piece at full volume.
			AudioObject levelEnd = PlayMusic(success ? LEVEL_WON_MUSIC : LEVEL_LOST_MUSIC, levelEndFadeTime, 0f);
			while (musicIndex == p_musicIndex && levelEnd != null && levelEnd.IsPlaying())
			{
				yield return null;
			}
			if (musicIndex == p_musicIndex)
			{
				p_cheeseOutMusic = false;
				// A fade-out of 0: the end piece has already stopped.
				PlayMusic(GetLevelMusicId(), 0f, crossFadeTime);
			}
		}
	}

	/// <summary>
	/// True while the arcade music plays its end after the level ended.
	/// </summary>
	public bool IsPlayingArcadeMusic()
	{
		return p_playingArcadeEnd;
	}
	#endregion

	#region Fading
	public void FadeOutCurrentMusic(float fadeTime)
	{
		AudioObject currentMusic = AudioController.GetCurrentMusic();
		if (currentMusic != null)
		{
			currentMusic.FadeOut(fadeTime);
			// Kept so that FadeInCurrentMusic and PlayMusic know the current music is silent.
			p_musicFadedOut = true;
		}
	}

	public void FadeInCurrentMusic(float fadeTime)
	{
		if (!p_musicFadedOut)
		{
			return;
		}
		p_musicFadedOut = false;

		AudioObject currentMusic = AudioController.GetCurrentMusic();
		if (currentMusic != null)
		{
			currentMusic.FadeIn(fadeTime);
		}
		else if (p_currentMusicId != "")
		{
			PlayMusic(p_currentMusicId, 0f, fadeTime);
		}
	}
	#endregion

	#region Playing
	private string GetLevelMusicId()
	{
		if (p_gameMode == S_Brick_Manager.GameMode.Arcade)
		{
			return ARCADE_MUSIC;
		}
		return p_cheeseOutMusic ? PUZZLE_CHEESE_OUT_MUSIC : PUZZLE_MUSIC;
	}

	/// <summary>
	/// Cross-fades from the current music to this one; the one already playing goes on.
	/// </summary>
	private AudioObject PlayMusic(string musicId, float fadeOutTime, float fadeInTime)
	{
		// Set even when nothing changes, so FadeInCurrentMusic can restart it.
		p_currentMusicId = musicId;

		AudioObject currentMusic = AudioController.GetCurrentMusic();
		// The same music keeps playing unless it was faded out, in which case it restarts.
		if (currentMusic != null && currentMusic.audioID == musicId && !p_musicFadedOut)
		{
			return currentMusic;
		}
		p_musicFadedOut = false;

		AudioController.StopMusic(fadeOutTime);
		AudioObject music = AudioController.PlayMusic(musicId);
		if (music != null && fadeInTime > 0f)
		{
			music.FadeIn(fadeInTime);
		}
		return music;
	}
	#endregion
}
