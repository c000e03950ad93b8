/*
 * Moves the object through each MoverParameters step in order. Each step eases the local position
 * from wherever the object is to endPosition along moveCurve over moveTime. The whole sequence
 * repeats while loop is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MoverParameters{

	public Vector3 endPosition;
	public AnimationCurve moveCurve;
	public float moveTime;
}

public class Mover : MonoBehaviour{
	
	public MoverParameters[] parameters;
	public bool loop = true;

	void Start(){
		StartCoroutine(MoveRoutine());
	}

	IEnumerator MoveRoutine(){
		do{
			for(int i = 0; i < parameters.Length; i += 1){
				Vector3 startPosition = transform.localPosition;

				float timer = 0;
				while(timer <= parameters[i].moveTime){
					transform.localPosition = Vector3.Lerp(startPosition, parameters[i].endPosition, parameters[i].moveCurve.Evaluate(timer/parameters[i].moveTime));
					timer += Time.deltaTime;
					yield return null;
				}

				// The last sampled point can fall short of the curve's end, so each step snaps to
				// its end position before the next step starts from it.
				transform.localPosition = parameters[i].endPosition;
			}
		}
		// An empty parameters array never yields, so it runs once and does not loop.
		while(loop && parameters.Length > 0);
	}	
}
