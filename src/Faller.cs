/*
 * Drops its object from a height of 40 onto a fall point and bounces it a limited number of times.
 * It then passes control to an optional Building and removes itself. A fall starts from Start when
 * fallAtInstantiation is set, or from InstantiateFall, which also sets the physics values and a
 * random delay. The first ground contact destroys replacedObject and plays sounds, smoke and a
 * camera shake. With skipFall set, the object is placed straight on the fall point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Faller : MonoBehaviour{

	public bool fallAtInstantiation;
	public float fallDelay;
	public float gravityMultiplier;
	public float bounceCoefficient;
	public float maxBounces;
	public Vector3 fallSmokeScale;
	public bool playFallSound;
	public bool ySmokeOffset;
    public bool skipFall;

    public GameObject replacedObject;
    public Building activateBuilding;

    private ParticleSystem groundHitEffect;

	void Start(){
		if(fallAtInstantiation){
			Vector3 fallPoint = transform.position;
			transform.position = new Vector3(fallPoint.x, 40, fallPoint.z);
            StartCoroutine(Fall(fallPoint));
		}

        if(skipFall){
            return;
        }

		groundHitEffect = Instantiate(PrefabController.controller.fallingBuildingHittingGround);
	}

	public void InstantiateFall(float gravityMultiplier, float bounceCoefficient, float maxBounces, Vector3 fallSmokeScale, Vector3 fallPoint, bool playNatureThumpSound = false){
		this.gravityMultiplier = gravityMultiplier;
		this.bounceCoefficient = bounceCoefficient;
		this.maxBounces = maxBounces;
		this.fallSmokeScale = fallSmokeScale;
		transform.position = new Vector3(fallPoint.x, 40, fallPoint.z);
		// Each InstantiateFall picks its own delay between 0 and 1 s, so separate fallers land at
		// different times.
		fallDelay = Random.Range(0f, 1f);
        StartCoroutine(Fall(fallPoint, playNatureThumpSound));
	}

	public void SetFallDelayToZero(){
		fallDelay = 0;
	}

	IEnumerator Fall(Vector3 fallPoint, bool playNatureThumpSound = false){
		yield return new WaitForEndOfFrame();
        if (!skipFall) {
            yield return new WaitForSeconds(fallDelay);
            float gravity = gravityMultiplier*-9.8f;

            int currentBounces = 0;
            Vector3 fallingVelocity = new Vector3(0, 1f, 0);
            // With ySmokeOffset set, the smoke is raised by its current scale's y times a quarter
            // of its largest start size. That scale is read before fallSmokeScale replaces it on
            // the next line.
            groundHitEffect.transform.position = new Vector3(fallPoint.x, fallPoint.y + (ySmokeOffset? groundHitEffect.transform.localScale.y * (groundHitEffect.main.startSize.constantMax / 4f) : 0f), fallPoint.z);
            groundHitEffect.transform.localScale = fallSmokeScale;
            while (currentBounces < maxBounces) {
                // Gravity is skipped at the fall point itself, so the frame after a bounce moves
                // up with the full reflected velocity.
                if (transform.position.y > fallPoint.y) {
                    fallingVelocity.y += gravity * Time.deltaTime;
                }
                transform.position += fallingVelocity * Time.deltaTime;

                if (transform.position.y <= fallPoint.y) {
                    if (currentBounces == 0) {
                        //Destroy obj it replaced
                        if (replacedObject != null) {
                            Destroy(replacedObject);
                        }

                        //Play sound
                        if (playFallSound) {
                            AudioHandler.handler.PlayGroundImpactSound(fallPoint);
                        }

                        // Play sound
                        if (playNatureThumpSound) {
                            AudioHandler.handler.PlayNatureThumpSound(transform.position);
                        }

                        //Play smoke effect
                        groundHitEffect.Play();
                        Destroy(groundHitEffect.gameObject, groundHitEffect.main.duration);

                        //Camera shake
                        CameraShaker.controller.InstantiateShake();
                    }

                    transform.position = new Vector3(transform.position.x, fallPoint.y, transform.position.z);
                    // Velocity is reflected and then scaled. With bounceCoefficient 0.5, a landing
                    // at -10 leaves at +5, and the loop ends after maxBounces landings.
                    fallingVelocity.y = -fallingVelocity.y;
                    fallingVelocity *= bounceCoefficient;
                    currentBounces += 1;
                }

                yield return null;
            }
        }
        else {
            transform.position = fallPoint;
        }

        if (activateBuilding != null) {
            // The flag passed is whether the fall had a delay, so a fall after SetFallDelayToZero
            // passes false.
            activateBuilding.ActivateBuilding(fallDelay != 0);
        }

        // Only this component is destroyed, and the object stays where it landed.
        Destroy(this);
	}
}
