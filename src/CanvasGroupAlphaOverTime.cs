/*
 * Fades the CanvasGroup in from 0 to 1 over fadeTime on start. When temporary is set, it then
 * holds for displayTime, fades out over fadeTime and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupAlphaOverTime : MonoBehaviour{

	public float fadeTime;
	public bool temporary;
	public float displayTime;

	void Start(){
		StartCoroutine(FadeRoutine());
	}

	IEnumerator FadeRoutine(){
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		for(float t = 0; t < 1f; t += Time.deltaTime/fadeTime){
			canvasGroup.alpha = t;
			yield return null;
		}
		// The loop stops short of t = 1, so full opacity is set here.
		canvasGroup.alpha = 1;

		if(temporary){
			yield return new WaitForSeconds(displayTime);

			for(float t = 0; t < 1f; t += Time.deltaTime/fadeTime){
				canvasGroup.alpha = 1 - t;
				yield return null;
			}
			Destroy(gameObject);
		}
	}
}
