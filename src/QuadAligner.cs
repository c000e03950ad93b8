/*
 * Sets local rotation to the given angles at Start and, when continous is set, again every frame,
 * overriding any local rotation applied elsewhere.
 */
using UnityEngine;
using System.Collections;

public class QuadAligner : MonoBehaviour {
    public Vector3 rotation;
    public bool continous;

    private void Start(){
        transform.localEulerAngles = rotation;
        if(continous){
            StartCoroutine(AlignRoutine());
        }
    }

    private void OnDestroy(){
        StopAllCoroutines();
    }

    private IEnumerator AlignRoutine(){
        while(true){
            transform.localEulerAngles = rotation;
            yield return null;
        }
    }
}
