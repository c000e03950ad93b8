/*
 * Plays a set of particle systems as one effect at a given position, with an optional recolour
 * from a chosen setup. The first system is deactivated once its main duration has passed. Each
 * Play restarts that timer, so only the latest play's timer runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entry i of each array is applied to systems[i]. Systems beyond an array's length keep their
/// current value.
/// </summary>
[System.Serializable]
public class ParticleEffectColorSetup{

	public string title;
	public Color[] startColor;
	public Gradient[] colorOverLifetime;
}

public class ParticleEffect : MonoBehaviour{

	[Header("Particle Systems")]
	public ParticleSystem[] systems;

	[Header("Colors")]
	public ParticleEffectColorSetup[] colorSetups;

	private Coroutine unactivateRoutine;
	private int currentColorCode = -1;

	public void Play(Vector3 position){
		systems[0].transform.position = position;
		systems[0].Play();

		if(unactivateRoutine != null){
			StopCoroutine(unactivateRoutine);
		}
		unactivateRoutine = StartCoroutine(DeactivateObjectAfterSeconds(systems[0], GetDuration()));
	}

	public void Play(int colorCode, Vector3 position, Vector3 scale){
		ChangeColor(colorCode);

		systems[0].transform.position = position;
		systems[0].transform.localScale = scale;
		systems[0].Play();

		if(unactivateRoutine != null){
			StopCoroutine(unactivateRoutine);
		}
		unactivateRoutine = StartCoroutine(DeactivateObjectAfterSeconds(systems[0], GetDuration()));
	}

	public float GetDuration(){
		return systems[0].main.duration;
	}

    public float GetStartLifetime() {
        return systems[0].main.startLifetime.constant;
    }

	void ChangeColor(int newColorCode){
		// Colour setups are skipped when the code is unchanged; the field starts at -1, so the
		// first request always applies its setup.
		if(currentColorCode != newColorCode){
			ParticleEffectColorSetup currentColorSetup = colorSetups[newColorCode];
			for(int i = 0; i < systems.Length; i += 1){
				// The module structs write through to the particle system, so setting their fields
				// changes the system without reassigning the modules.
				ParticleSystem.MainModule mainSettings = systems[i].main;
				ParticleSystem.ColorOverLifetimeModule colorOverLifetimeModule = systems[i].colorOverLifetime;
				if(i < currentColorSetup.startColor.Length){
					mainSettings.startColor = currentColorSetup.startColor[i];
				}

				// Gradients are applied only to systems whose colour-over-lifetime module is
				// already enabled.
				if(systems[i].colorOverLifetime.enabled && i < currentColorSetup.colorOverLifetime.Length){
					colorOverLifetimeModule.color = currentColorSetup.colorOverLifetime[i];
				}
			}
		}

		currentColorCode = newColorCode;
	}

	IEnumerator DeactivateObjectAfterSeconds(ParticleSystem asset, float seconds){
		yield return new WaitForSeconds(seconds);
		asset.Stop();
		asset.Clear();
		// The system is stopped and cleared before it is deactivated, so old particles do not show
		// up again when it is reactivated.
		asset.gameObject.SetActive(false);
	}
}
