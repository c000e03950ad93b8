using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasElementMover : MonoBehaviour{

	public float horizontalMovePercentage;
	public float verticalMovePercentage;
	public float time;
	public RectTransform rectTransform;

	private Coroutine moveRoutine;

	public void Show(){
		// A move still running is stopped first, so only one routine moves the element.
		Stop();
		moveRoutine = StartCoroutine(Move());
	}

	public void Stop(){
		if(moveRoutine != null){
			StopCoroutine(moveRoutine);
		}
	}

	/// <summary>
	/// Waits one frame so the rect and canvas sizes are laid out before they are read.
	/// </summary>
	IEnumerator Move(){
        yield return null;

        CanvasController.controller.SetElementInsideCanvas(gameObject, rectTransform.rect.width, 0);
		Vector3 startPosition = transform.localPosition;

        // The move is a fraction of the canvas size, e.g. 0.5 on a 1920 wide canvas moves 960
        // units right.
        float xEndValue = startPosition.x + horizontalMovePercentage * CanvasController.controller.canvasRect.width;
        float yEndValue = startPosition.y + verticalMovePercentage * CanvasController.controller.canvasRect.height;

		Vector3 endPosition = new Vector3(xEndValue, yEndValue, startPosition.z);
		// The loop ends just short of t = 1, so endPosition is set after it.
		for(float t = 0; t < 1f; t += Time.deltaTime/time){
			transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
			yield return null;
		}
		transform.localPosition = endPosition;
	}
}
