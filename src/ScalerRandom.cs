/*
 * Rescales the object endlessly. Each step lerps to a random scale between minScale and maxScale
 * over a random time between minTime and maxTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScalerRandom : MonoBehaviour{

	public Vector3 minScale;
	public Vector3 maxScale;
	public float minTime;
	public float maxTime;

	void Start(){
		StartCoroutine(ScaleRoutine());
	}

	IEnumerator ScaleRoutine(){
		while(true){
			// Each step starts from wherever the last one stopped, which is just short of that
			// step's target.
			Vector3 oldScale = transform.localScale;
			Vector3 newScale = new Vector3(Random.Range(minScale.x, maxScale.x), Random.Range(minScale.y, maxScale.y), Random.Range(minScale.z, maxScale.z));
			float time = Random.Range(minTime, maxTime);

			for(float t = 0; t < 1f; t += Time.deltaTime/time){
                transform.localScale = Vector3.Lerp(oldScale, newScale, t);
				yield return null;
			}
		}
	}
}
