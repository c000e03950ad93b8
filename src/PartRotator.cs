/*
 * Spins a set of parts every frame at a shared speed. The trigger and idle routines ease that
 * speed between its minimum, middle and maximum values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class RotationElement
{
    public GameObject rotatingGameObject;
    /// <summary>
    /// Rotation in degrees per second on each axis, scaled by the current speed.
    /// </summary>
    public Vector3 rotation;
}

public class PartRotator : DamagerVisual
{
    public RotationElement[] rotatingElements;
    public float minSpeed;
    public float middleSpeed;
    public float maxSpeed;
    private float currentSpeed;

    private void Awake()
    {
        currentSpeed = middleSpeed;
    }
    private void Update()
    {
        for (int i = 0; i < rotatingElements.Length; i++)
        {
            rotatingElements[i].rotatingGameObject.transform.Rotate(currentSpeed * Time.deltaTime * rotatingElements[i].rotation);
        }
    }

    protected override IEnumerator TriggerVisualRoutine()
    {
        // On trigger, the speed drops from its current value to minSpeed over triggerTime, then
        // climbs to maxSpeed over the load time and stays there.
        float startSpeed = currentSpeed;

        for (float t = 0f; t < 1f; t += Time.deltaTime / triggerTime)
        {
            currentSpeed = Mathf.Lerp(startSpeed, minSpeed, t);
            yield return null;
        }
        for (float t = 0f; t < 1f; t += Time.deltaTime / loadTime)
        {
            currentSpeed = Mathf.Lerp(minSpeed, maxSpeed, t);
            yield return null;
        }
        currentSpeed = maxSpeed;
    }

    protected override IEnumerator IdleRoutine()
    {
        // Idle eases the speed back to middleSpeed over the load time.
        float startSpeed = currentSpeed;

        for (float t = 0f; t < 1f; t += Time.deltaTime / loadTime)
        {
            currentSpeed = Mathf.Lerp(startSpeed, middleSpeed, t);
            yield return null;
        }
        currentSpeed = middleSpeed;
    }
}
