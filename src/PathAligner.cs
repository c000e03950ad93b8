/*
 * Turns the object each frame to face the direction it moved since the last check; with no
 * movement, the rotation stays as it is. previousPosition is reset in Awake and OnEnable, so a
 * jump while disabled causes no turn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PathAligner : MonoBehaviour {
    Vector3 previousPosition;

    private void Awake(){
        previousPosition = transform.position;
    }

    private void Start(){
        CalculateRotation();
    }

    private void OnEnable(){
        previousPosition = transform.position;
        CalculateRotation();
    }

    private void Update(){
        CalculateRotation();
    }

    private void CalculateRotation(){
        Vector3 direction = transform.position - previousPosition;
        if(direction != Vector3.zero){
            transform.rotation = Quaternion.LookRotation(direction);
        }
        previousPosition = transform.position;
    }
}
