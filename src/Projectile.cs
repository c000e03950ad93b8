/*
 * Flies toward a monster's hit point, following it while the monster exists and otherwise heading
 * for its last known point. On arrival it deals the damage, fires the destruction effect and
 * deactivates rather than being destroyed, so Activate can reuse it. SetDamageStats must be called
 * before it moves.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public float initialMoveMaxDistanceDelta = 0.01f;

    [Header("Setup")]
    public float speed;
    public ParticlesOnDestroy destructionEffect;
    public bool initialRotation;

    protected Monster target;
    protected DamageStats damageStats;
    protected Vector3 targetPosition;

    protected virtual void Update(){
        // Unity's null check also catches a destroyed monster, which leaves the destination fixed.
        if(target != null){
            targetPosition = target.GetHitPoint();
        }

        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
        if(transform.position == targetPosition){
            TriggerHit();
        }
    }

    protected virtual void TriggerHit(){
        if(target != null){
            target.TakeDamage(damageStats);
        }
        destructionEffect.Trigger();
        gameObject.SetActive(false);
    }

    public virtual void Activate(){
        gameObject.SetActive(true);
    }

    public virtual void Disable(){
        destructionEffect.spawnOnDestroy = false;
    }

    public virtual void TriggerHitBeforeEndDestination(){
        // Deals the damage early, without the effect or deactivation; the flight continues.
        if(target != null){
            target.TakeDamage(damageStats);
        }
    }

    public virtual void SetDamageStats(Monster target, DamageStats damageStats){
        this.target = target;
        this.damageStats = damageStats;
        targetPosition = target.GetHitPoint();

        Vector3 previousPosition = transform.position;

        // A small nudge toward the target gives a direction to face when initialRotation is set.
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, initialMoveMaxDistanceDelta);
        if(initialRotation){
            Vector3 direction = transform.position - previousPosition;
            if(direction != Vector3.zero){
                transform.rotation = Quaternion.LookRotation(direction);
            }
        }
    }
}
