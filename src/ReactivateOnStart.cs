/*
 * Switches the listed particle systems' objects off on start and back on one second later. Each
 * object therefore goes through a fresh activation after the delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReactivateOnStart : MonoBehaviour{

	public ParticleSystem[] objectsToActivate;

	void Start(){
		foreach(ParticleSystem system in objectsToActivate){
			system.gameObject.SetActive(false);
		}
		StartCoroutine(ActivationRoutine());
	}

	IEnumerator ActivationRoutine(){
		//Wait a second before activating particle systems
		yield return new WaitForSeconds(1f);
		foreach(ParticleSystem system in objectsToActivate){
			system.gameObject.SetActive(true);
		}
	}
}
