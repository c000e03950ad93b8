/*
 * Runs two camera effects on the main camera from one scene-wide instance: a random shake that
 * fades out near its end, and a quick orthographic zoom-in that rewinds to its start size. The
 * first CameraShaker to wake claims the static controller and caches Camera.main, and any later
 * one destroys its own GameObject. InstantiateZoom also passes a matching scale to
 * CanvasController so the world-space UI follows the zoom, and it returns that scale.
 */
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviour
{
    [Header("Shake Effect Variables")]
    public float shakeDuration;
    public float shakeMagnitude;

    [Header("Zoom Effect Variables")]
    public float zoomConstant;
    public float uiScaleConstant;
    public float zoomDuration;
    public float zoomRewindDuration;

    private Camera mainCamera;

    private float originalOrthographicSize;
    private bool shaking;
    private Coroutine zoomRoutine;
    private float startZoom;

    public static CameraShaker controller;

    void Awake()
    {
        if(controller == null)
        {
            controller = this;
            mainCamera = Camera.main;
        }
        else if(controller != null)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        originalOrthographicSize = mainCamera.orthographicSize;
    }

    public void InstantiateShake()
    {
        // The shaking flag stops a second shake from starting while one is running; Shake clears
        // it when it finishes.
        if(!shaking)
        {
            shaking = true;
            StartCoroutine(Shake());
        }
    }

    public float InstantiateZoom()
    {
        // A running zoom is stopped and its start size put back, so the new zoom starts and ends
        // there.
        if (zoomRoutine != null)
        {
            StopCoroutine(zoomRoutine);
            mainCamera.orthographicSize = startZoom;
        }
        // The scale grows as the camera zooms in from its start size: with uiScaleConstant 1,
        // original size 10, multiplier 1 and current size 5, zoomAmount is 1 * 10 / 5 = 2.
        float zoomAmount = uiScaleConstant * (originalOrthographicSize / (CanvasController.controller.orthographicNormalizeMultiplier * mainCamera.orthographicSize));
        CanvasController.controller.ScaleWorldCenterAnimated(zoomAmount, zoomDuration, zoomRewindDuration);

        zoomRoutine = StartCoroutine(Zoom());
        return zoomAmount;
    }

    IEnumerator Shake()
    {
        float elapsedTime = 0;

        Vector3 originalCameraPosition = mainCamera.transform.localPosition;

        while (elapsedTime < shakeDuration)
        {
            elapsedTime += Time.deltaTime;

            float percentComplete = elapsedTime / shakeDuration;         
            // The damper stays at 1 for the first 75% of the shake, then falls linearly to 0: at
            // 87.5% it is 1 - (3.5 - 3) = 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = shakeMagnitude * damper * (Random.value * 2.0f - 1.0f);
            float y = shakeMagnitude * damper * (Random.value * 2.0f - 1.0f);            

            mainCamera.transform.localPosition = new Vector3(x, y, originalCameraPosition.z);

            yield return null;
        }

        mainCamera.transform.localPosition = originalCameraPosition;

        shaking = false;
    }

    IEnumerator Zoom()
    {
        // StartCoroutine runs this up to the first yield straight away, so startZoom is set before
        // InstantiateZoom returns and a later call can restore it.
        startZoom = mainCamera.orthographicSize;

        for (float t = 0; t < 1; t += Time.deltaTime / zoomDuration)
        {
            mainCamera.orthographicSize = Mathf.Lerp(startZoom, startZoom - CanvasController.controller.orthographicNormalizeMultiplier * zoomConstant, t);
            yield return null;
        }

        for (float t = 0; t < 1; t += Time.deltaTime / zoomRewindDuration)
        {
            mainCamera.orthographicSize = Mathf.Lerp(startZoom - CanvasController.controller.orthographicNormalizeMultiplier * zoomConstant, startZoom, t);
            yield return null;
        }

        mainCamera.orthographicSize = startZoom;
        zoomRoutine = null;
    }
}
