/*
 * Shows a timed series of localized subtitle lines on a text mesh. Awake resolves every key to a
 * string once. StartWaitForSubs then runs one coroutine per line. Each coroutine sets the text,
 * shows the renderer between that line's start and end times, hides it, and starts the next line
 * until the list runs out.
 */
using UnityEngine;
using System.Collections;

public class S_Subtitles : MonoBehaviour
{
    public string[] localizationKeys;
    public float[] timeToStart;
    public float[] timeToEnd;
    public TextMesh textMeshComponent;
    public S_GUI_TextMeshElement textMeshGuiScript;

    private string[] localizationStrings;
    private int currentKeyIndex;
    /// <summary>
    /// This is never reset, so every start and end time is measured from the first StartWaitForSubs
    /// call, not from the end of the previous line.
    /// </summary>
    private float timeElapsedSinceStart;

    void Awake()
    {
        // timeToStart and timeToEnd must hold at least as many entries as localizationKeys, since
        // the coroutine indexes all three with the same index.
        localizationStrings = new string[localizationKeys.Length];
        for (int i = 0; i < localizationStrings.Length; i++)
        {
            localizationStrings[i] = S_Locals.instance.GetCurrentLanguageString(localizationKeys[i]);
        }
    }

    public void StartWaitForSubs()
    {
        StartCoroutine(WaitForSubs());
    }

    public IEnumerator WaitForSubs()
    {
        textMeshComponent.text = localizationStrings[currentKeyIndex];
        while (timeElapsedSinceStart < timeToStart[currentKeyIndex])
        {
            timeElapsedSinceStart += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        textMeshComponent.renderer.enabled = true;
        while (timeElapsedSinceStart < timeToEnd[currentKeyIndex])
        {
            timeElapsedSinceStart += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        textMeshComponent.renderer.enabled = false;

        // When the last line ends, the index passes the array length and no further coroutine is
        // started.
        currentKeyIndex++;
        if (currentKeyIndex < localizationStrings.Length)
        {
            StartWaitForSubs();
        }
    }

    public void StopSubtitles()
    {
        // Stopping leaves currentKeyIndex and the elapsed time where they were.
        StopAllCoroutines();
        textMeshComponent.renderer.enabled = false;
    }
}
