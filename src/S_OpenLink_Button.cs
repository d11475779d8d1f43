/*
 * When clicked, sends the named message to an optional extra object, then asks the shared link
 * manager to open the URL.
 */
using UnityEngine;

public class S_OpenLink_Button : MonoBehaviour
{
	public string m_url;
	public GameObject additionalGameObjectToInvoke;
	public string messageToSend = string.Empty;

	void OnClick()
	{
		if(additionalGameObjectToInvoke != null)
		{
			additionalGameObjectToInvoke.SendMessage(messageToSend);
		}
		S_OpenLink_Manager.instance.OpenLink(m_url);
	}
}
