/*
 * Removes its object after despawnDelayTime, and can fade it over despawnTime first. Show picks
 * one of four routines from the flags: a CanvasGroup fade that ends by deactivating the object, a
 * text alpha fade, a material alpha fade, or a plain delayed destroy. The last three destroy the
 * object. Stop cancels only the canvas fade and sets it back to fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Despawner : MonoBehaviour{

	public float despawnDelayTime;
	public float despawnTime;
	public bool animateDespawn;
	public bool canvasElement;
	public bool textElement;

	private Coroutine despawnRoutine;
    private CanvasGroup canvasGroup;

	/// <summary>
	/// The CanvasGroup is fetched only for the canvas fade, and Stop relies on it staying null in
	/// every other mode.
	/// </summary>
	void Start(){
        if (animateDespawn && canvasElement) {
            canvasGroup = GetComponent<CanvasGroup>();
        }
	}

	public void Show(){
        if (animateDespawn && canvasElement) {
            despawnRoutine = StartCoroutine(AnimateCanvasDespawn());
        }
        else if (animateDespawn && textElement) {
            despawnRoutine = StartCoroutine(AnimateTextDespawn(GetComponent<TextMeshProUGUI>()));
        }
        else if (animateDespawn) {
            Material material = transform.GetComponent<Renderer>().material;
            Color startColor = material.color;
            despawnRoutine = StartCoroutine(AnimateDespawn(material, startColor));
        }
        else {
            despawnRoutine = StartCoroutine(Despawn(despawnDelayTime));
        }
	}

    public void Stop() {
        if(despawnRoutine != null && canvasGroup != null) {
            StopCoroutine(despawnRoutine);
            canvasGroup.alpha = 1;
        }
    }

	IEnumerator AnimateDespawn(Material material, Color color){
		yield return new WaitForSeconds(despawnDelayTime);
		// t counts down from 1: with despawnTime 2 and 0.02 s frames it drops 0.01 a frame, so the
		// fade takes about 100 frames.
		for(float t = 1; t > 0; t -= Time.deltaTime/despawnTime){
			material.color = new Color(color.r, color.g, color.b, t);
			yield return null;
		}
		Destroy(gameObject);
	}

    IEnumerator AnimateCanvasDespawn() {
        yield return new WaitForSeconds(despawnDelayTime);
        for (float t = 1; t > 0; t -= Time.deltaTime / despawnTime) {
            canvasGroup.alpha = t;
            yield return null;
        }
        // Alpha goes back to 1 before the object is deactivated, so the element is visible again
        // if it is reactivated.
        canvasGroup.alpha = 1;
        gameObject.SetActive(false);
    }

    IEnumerator AnimateTextDespawn(TextMeshProUGUI text) {
        yield return new WaitForSeconds(despawnDelayTime);
        for (float t = 1; t > 0; t -= Time.deltaTime / despawnTime) {
            text.alpha = t;
            yield return null;
        }
        Destroy(gameObject);
    }

	IEnumerator Despawn(float delay){
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}
