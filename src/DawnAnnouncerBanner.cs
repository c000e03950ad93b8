/*
 * Shows a day-start banner: AnnounceDawn activates the object, writes the day with its English
 * ordinal suffix between preText and postText, and starts DisplayCoroutine. That coroutine waits
 * delayDuration, fades the banner in, plays the morning sound, holds for showDuration, fades out
 * over appearDuration and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DawnAnnouncerBanner : MonoBehaviour
{
    public CanvasGroup banner;
    public TextMeshProUGUI text;
    public string preText;
    public string postText;
    public float delayDuration;
    public float appearDuration;
    public float showDuration;

    public void AnnounceDawn(int dayNumber)
    {
        // show the banner
        gameObject.SetActive(true);

        // set the text
        text.text = preText + " " + dayNumber + GetNumberEnding(dayNumber) + " " + postText;
        
        StartCoroutine(DisplayCoroutine());
    }

	private string GetNumberEnding(int dayNumber)
	{
		int ones = dayNumber % 10;
		int tens = Mathf.FloorToInt(dayNumber / 10) % 10;

		// A tens digit of 1 forces "th", so 11, 12, 13 and 112 read "th" while 22 reads "nd".
		if(tens == 1)
		{
			return "th";
		}

		switch(ones)
		{
			case(1):
				return "st";
			case(2):
				return "nd";
			case(3):
				return "rd";
			default:
				return "th";
		}
	}

    private IEnumerator DisplayCoroutine()
    {
        // wait for delay
        yield return new WaitForSeconds(delayDuration);

        // While the big panel is open, the sound and fades are skipped and the banner is only
        // deactivated.
        if(!MenuController.controller.IsBigPanelVisible())
        {
            AudioHandler.handler.PlayPaperFlickSound(false);

            // fade in	
            float t = 0f;

            while(t < 1f)
            {
                banner.alpha = t;

                yield return null;

                t += Time.deltaTime / appearDuration;
            }

            // t can pass 1 on the last frame, so the end alpha is set outright.
            banner.alpha = 1f;

            // audio
            AudioHandler.handler.PlayMorningSound();

            // display for show for showDuration
            yield return new WaitForSeconds(showDuration);

            // fade out	
            t = 0f;

            while(t < 1f)
            {
                banner.alpha = 1f - t;

                yield return null;

                t += Time.deltaTime / appearDuration;
            }

            banner.alpha = 0f;
        }

        // hide the banner
        gameObject.SetActive(false);
    }
}
