using UnityEngine;

/*
 * Opens the web links of the link buttons (S_OpenLink_Button) in the player's browser.
 * One lives in each scene that has link buttons; while one is alive a second one removes itself.
 */
public class S_OpenLink_Manager : MonoBehaviour
{
	#region INSTANCE
	public static S_OpenLink_Manager instance;
	#endregion

	#region INITIALIZATION
	void Awake()
	{
		if (instance && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	#endregion

	#region LINKS
	public void OpenLink(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			Debug.LogWarning("OpenLink: the button has no url!");
			return;
		}

		Application.OpenURL(url);
	}
	#endregion
}
