/*
 * Links the options screen controls to S_Settings. Start copies the stored volumes and toggle
 * flags into the sliders and toggle buttons, as both their default and current values, and
 * attaches change callbacks. Each callback writes the value back to settings and to the matching
 * AudioController category. While the component is enabled, a per-frame coroutine plays a test
 * sound whenever the SFX knob leaves its NORMAL state, so the new volume can be heard. The test
 * sound is stopped when the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class S_OptionsController : S_Mono 
{
	public UISlider sfxVolumeSlider;
	public UISlider musicVolumeSlider;
	public UIStateToggleBtn tooltipsToggleBtn;
	public UIStateToggleBtn tutorialsToggleBtn;

	/// <summary>
	/// Sound id used both to preview SFX volume and to stop that preview.
	/// </summary>
	string testSoundID = "ReelSpin";
		
	private void Start()
	{	
		S_Settings settings = S_Settings.Instance;
		
		float sfxVolume = settings.GetSfxVolume();
		sfxVolumeSlider.defaultValue = sfxVolume;
		sfxVolumeSlider.Value = sfxVolume;
		sfxVolumeSlider.SetValueChangedDelegate(SoundSliderChanged);
		
		float musicVolume = settings.GetMusicVolume();
		musicVolumeSlider.defaultValue = musicVolume;
		musicVolumeSlider.Value = musicVolume;
		musicVolumeSlider.SetValueChangedDelegate(MusicSliderChanged);
		
		bool tooltipsDisabled = settings.GetTooltipsDisabled();
		if (tooltipsDisabled)
		{
			// Toggle state 1 shows the feature as disabled and state 0 as enabled; the tutorials
			// toggle below uses the same rule.
			tooltipsToggleBtn.defaultState = 1;
			tooltipsToggleBtn.SetToggleState(1);
		}
		else
		{
			tooltipsToggleBtn.defaultState = 0;
			tooltipsToggleBtn.SetToggleState(0);
		}
		
		bool tutorialsDisabled = settings.GetTutorialsDisabled();
		if (tutorialsDisabled)
		{
			tutorialsToggleBtn.defaultState = 1;
			tutorialsToggleBtn.SetToggleState(1);
		}
		else
		{
			tutorialsToggleBtn.defaultState = 0;
			tutorialsToggleBtn.SetToggleState(0);
		}
	}
	
	protected override void OnDisable()
	{
		// Stops a preview that is still playing when the screen goes away.
		if (AudioController.IsPlaying(testSoundID))
		{
			AudioController.Stop(testSoundID);
		}
	}
	
	protected override void OnEnable()
	{
		// A new loop starts on each enable and exits once enabled is false.
		StartCoroutine(CheckIfSFXSliderChanged());
	}

	private IEnumerator CheckIfSFXSliderChanged()
	{
		while (enabled)
		{
			// If the knob is missing, this frame is skipped without playing or stopping anything.
			if (sfxVolumeSlider.GetKnob() != null)
			{
				if (sfxVolumeSlider.GetKnob().controlState != UIButton.CONTROL_STATE.NORMAL)
				{
					if (!AudioController.IsPlaying(testSoundID))
					{
						AudioController.Play(testSoundID);
					}
				}
				else
				{
					// Stop is issued every frame the knob is NORMAL, whether or not the sound is
					// playing.
					AudioController.Stop(testSoundID);
				}
			}
			yield return null;
		}
		
	}

	private void SoundSliderChanged(IUIObject slider)
	{
		//  Adjust the sfx volume index by the slider index.
		S_Settings.Instance.SetSfxVolume((slider as UISlider).Value);
		AudioController.SetCategoryVolume("SFX", sfxVolumeSlider.Value);
		
		// Volume is reapplied on each SFX object already playing, so running sounds follow the new
		// category volume.
		var sfxObjects = AudioController.GetPlayingAudioObjectsInCategory("SFX", true);
		foreach (var item in sfxObjects)
		{
			item._ApplyVolumeBoth();
		}
	}

	private void MusicSliderChanged(IUIObject slider)
	{
		//  Adjust the music volume index by the slider index.
		S_Settings.Instance.SetMusicVolume((slider as UISlider).Value);
		AudioController.SetCategoryVolume("Music", musicVolumeSlider.Value);
	}

	private void TooltipsToggleBtnPressed()
	{
        // Tell the settings about the new toggle value.
        if (S_Settings.Instance.ChangeTooltipsDisabled())
		{
			AudioController.Play("ToggleOff");
		}
		else
		{
			AudioController.Play("ToggleOn");
		}
	}

	private void TutorialsToggleBtnPressed()
	{
        // Tell the settings about the new toggle value.
        if (S_Settings.Instance.ChangeTutorialsDisabled())
		{
			AudioController.Play("ToggleOff");	
		}
		else
		{
			AudioController.Play("ToggleOn");
		}
	}

	private void SetMusicSliderInInputManager()
	{
		// Points the input manager's slider override at the music slider; the SFX version below
		// does the same for the SFX slider.
		S_InputManager.instance().InputOverridingSlider = musicVolumeSlider;
	}

	private void SetSFXSliderInInputManager()
	{
		S_InputManager.instance().InputOverridingSlider = sfxVolumeSlider;
	}
}
