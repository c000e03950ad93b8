/*
 * Plays a particle effect and keeps this object at a target's position plus positionOffset. The
 * following stops once the effect's main duration has passed or the target is gone. A new
 * PlayAndFollowTarget call stops any running follow before starting over, and Destroy stops it and
 * removes the object.
 */
using UnityEngine;
using System.Collections;

public class EffectFollower : MonoBehaviour {
    public ParticleSystem effect;
    public Vector3 positionOffset;

    private GameObject targetToFollow;
    private Coroutine followRoutine;

    public void PlayAndFollowTarget(GameObject target){
        if(followRoutine != null){
            StopCoroutine(followRoutine);
            followRoutine = null;
        }

        targetToFollow = target;

        followRoutine = StartCoroutine(FollowRoutine());
        effect.Play();
    }

    public void Destroy(){
        if(followRoutine != null){
            StopCoroutine(followRoutine);
        }
        Destroy(gameObject);
    }

    private IEnumerator FollowRoutine(){
        float t = 0;
        while(targetToFollow != null && t < effect.main.duration){
            t += Time.deltaTime;
            transform.position = targetToFollow.transform.position + positionOffset;
            yield return null;
        }
        // Cleared at the end so a later PlayAndFollowTarget does not try to stop a finished
        // routine.
        followRoutine = null;
    }
}
