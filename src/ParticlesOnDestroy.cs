/*
 * Spawns a pooled particle effect at the object's position plus positionOffset. This happens
 * either when the object is destroyed or, if onlyTriggerOnGameOver is set, when the game
 * controller's baseDestructionTrigger event fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticlesOnDestroy : MonoBehaviour{

	public float destructionTimeOffset;
	public ParticleSystemAssetType particleEffectType;
	public int particleEffectColor;
	public Vector3 positionOffset;
    public bool onlyTriggerOnGameOver;
    public Vector3 scale = Vector3.one;
    public bool spawnOnDestroy = true;

    void Start(){
        if(onlyTriggerOnGameOver){
            GameController.controller.baseDestructionTrigger += Trigger;
        }
    }

    void OnDestroy() {
        // On normal destruction, nothing is spawned while the game is quitting or resetting.
        // Game-over objects only unsubscribe here, so the event no longer calls into a destroyed
        // component.
        if (!GameController.controller.IsQuittingOrResetting() && !onlyTriggerOnGameOver) {
            if (spawnOnDestroy) {
                SpawnParticleSystem();
            }
        }
        else if(onlyTriggerOnGameOver){
            GameController.controller.baseDestructionTrigger -= Trigger;
        }
    }

    public void Trigger(){
        if (destructionTimeOffset > 0) {
            StartCoroutine(TriggerCoroutine());
        }
        else{
            SpawnParticleSystem();
        }
    }

    IEnumerator TriggerCoroutine() {
        yield return new WaitForSeconds(destructionTimeOffset);
        // The delayed path plays a destruction sound for explosions and destroys the object
        // itself. The immediate path leaves the object in place.
        if(particleEffectType == ParticleSystemAssetType.Explosion){
            AudioHandler.handler.PlayBuildingDestructionSound(transform.position);
        }

        SpawnParticleSystem();
        Destroy(gameObject);
    }

    void SpawnParticleSystem(){
        AssetPoolHandler.handler.SpawnParticleSystem(particleEffectType, particleEffectColor, transform.position + positionOffset, scale);
    }
}
