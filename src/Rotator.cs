/*
 * Spins the object each frame by rotation times speed, per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour{

	public float speed;
	public Vector3 rotation;

	private Coroutine animationVariable;

	void Update(){
		transform.Rotate(rotation*speed*Time.deltaTime);
	}
}
