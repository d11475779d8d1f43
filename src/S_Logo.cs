/*
 * Plays the intro logo: 1.5 seconds after Start, the logo panel slides in with a sound. When the
 * slide ends, HideLogo is scheduled, which shows the overlay and dismisses the logo. When that
 * dismissal ends, the "menu" scene loads asynchronously and the logo's parent object is destroyed.
 * The first key press skips: it hides the logo at once and cancels every pending Invoke, including
 * StartLogo.
 */
using UnityEngine;

public class S_Logo : MonoBehaviour 
{
	public UIPanel logoPanel;
	// In case video is skipped before logo ends
	public UIPanel overlayPanel;
	
	private EZTransition bringInTransition;
	private EZTransition dismissTransition;
	private EZTransition overlayDismissTransition;

	private bool skipped = false;

	private void Start () 
	{
		bringInTransition 			= logoPanel.GetTransition (UIPanelManager.SHOW_MODE.BRING_IN);
		dismissTransition 			= logoPanel.GetTransition (UIPanelManager.SHOW_MODE.DISMISS);
		overlayDismissTransition	= overlayPanel.GetTransition (UIPanelManager.SHOW_MODE.DISMISS);
		
		bringInTransition.AddTransitionEndDelegate (PlayCrunchingSound);
		dismissTransition.AddTransitionEndDelegate (CleanUpLogo);
		
		Invoke ("StartLogo", 1.5f);
	}
	
	private void StartLogo () 
	{
		logoPanel.BringIn ();
		AudioController.Play ("MiriZa");
	}
	
	/// <summary>
	/// Runs when the bring-in ends. It schedules HideLogo using the length of the first clip of the
	/// "MiriZa" audio item.
	/// </summary>
	private void PlayCrunchingSound (EZTransition transition)
	{	
		this.Invoke 
		(
			"HideLogo", 
			AudioController.GetAudioItem ("MiriZa").subItems[0].Clip.length - transition.animParams.Length
		);
	}

	private void CleanUpLogo (EZTransition transition)
	{
		// Loads the menu only when the transition has a main subject.
		if (transition.MainSubject)
		{
			Application.LoadLevelAsync ("menu");
			
			Destroy (this.transform.parent.gameObject);			
		}
	}

	private void HideLogo ()
	{
		overlayPanel.BringIn ();
		logoPanel.Dismiss ();
	}

	private void Update () 
	{
		// skipped stops repeated key presses from calling HideLogo again.
		if (Input.anyKeyDown && !skipped)
		{
			skipped = true;
			HideLogo ();
			this.CancelInvoke ();
		}
	}
}
