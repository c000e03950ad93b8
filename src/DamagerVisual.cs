/*
 * Base for tower visuals with two coroutine states. Trigger and Idle each stop the routine held in
 * visualRoutine before starting the subclass's routine, which keeps one visual routine running at
 * a time. loadTime is set from outside, and SetScale does nothing unless overridden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class DamagerVisual : MonoBehaviour
{
    public float triggerTime;
    protected float loadTime;
    protected Coroutine visualRoutine;
    public void SetLoadTime(float loadTime)
    {
        this.loadTime = loadTime;
    }

    public void Trigger()
    {
        StopVisualRoutine();
        visualRoutine = StartCoroutine(TriggerVisualRoutine());
    }

    public virtual void SetScale(float scale)
    {

    }

    public virtual void Idle()
    {
        StopVisualRoutine();
        visualRoutine = StartCoroutine(IdleRoutine());
    }

    private void StopVisualRoutine()
    {
        if (visualRoutine != null)
        {
            StopCoroutine(visualRoutine);
        }
    }
    protected abstract IEnumerator TriggerVisualRoutine();
    protected abstract IEnumerator IdleRoutine();
}
