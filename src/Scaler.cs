/*
 * Scales the object from initialScale through each ScaleSpecification in turn, with each step
 * taking its own time. It can destroy the object at the end. Calling Scale again restarts the
 * sequence from initialScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScaleSpecification{

	public Vector3 scale;
	public float time;
}

public class Scaler : MonoBehaviour{

	public Vector3 initialScale;
	public ScaleSpecification[] scaleSpecifications;

	private Coroutine scaleRoutine;

	/// <summary>
	/// Sums all step times; for example, steps of 0.2 and 0.3 s give 0.5 s.
	/// </summary>
	public float GetTotalScaleTime(){
		float time = 0;
		foreach(ScaleSpecification specification in scaleSpecifications){
			time += specification.time;
		}
		return time;
	}

	public void Scale(bool destroyAfterScale = false){
		if(scaleRoutine != null){
			StopCoroutine(scaleRoutine);
		}
		scaleRoutine = StartCoroutine(ScaleRoutine(destroyAfterScale));
	}

	IEnumerator ScaleRoutine(bool destroyAfterScale){
        transform.localScale = initialScale;

		for(int i = 0; i < scaleSpecifications.Length; i += 1){
			Vector3 currentScale = transform.localScale;

			for(float t = 0; t < 1f; t += Time.deltaTime/scaleSpecifications[i].time){
				transform.localScale = Vector3.Lerp(currentScale, scaleSpecifications[i].scale, t);
				yield return null;
			}

			// The loop stops before t reaches 1, so each step snaps to its exact target.
			transform.localScale = scaleSpecifications[i].scale;
		}

		if(destroyAfterScale){
			Destroy(gameObject);
		}
	}
}
