/*
 * Holds a monster's life, armor and shield, their maxima, and the world-space bar that shows them.
 * TakeDamage splits each hit across shield, then armor, then life. Instant hits apply at once,
 * while over-time hits take armor and shield at once and queue their life part for a coroutine
 * that drains it in ticks. Heal, RemoveLife and BuffResources change the values and refresh the
 * bar, and UpdateStatus destroys the game object once the resources are depleted. The bar comes
 * from a shared pool or is instantiated.
 */
using UnityEngine;
using System.Collections;

public class ResourceHandler : MonoBehaviour {
    /// <summary>
    /// Seconds between over-time ticks; the per-tick damage formula also scales with it.
    /// </summary>
    public static float overTimeDamageTimeInterval = 0.2f;

    public MonsterResourceAmount maxResources;
    public Transform resourceRepresentationPosition;
    public MonsterResourceAmount resources;

    public bool useResourceRepresentatorFromPool = true;
    public bool affectedByDefaultMultiplier = true;

    /// <summary>
    /// Both bounds are 0.15, so Lerp in CalculateDamage yields 0.15 at any fill level.
    /// </summary>
    public static float maxPiercingBlock = 0.15f;
    public static float minPiercingBlock = 0.15f;

    public float resourceRepresentationPositionOffset = 0.6f;

    private MonsterResourceRepresentation resourceRepresentator;

    /// <summary>
    /// Life damage from over-time hits that has not been applied yet.
    /// </summary>
    private float accumulatedDamage;
    private bool takingDamageOverTime;
    /// <summary>
    /// Over-time hits since the queue last emptied; each one multiplies the tick damage.
    /// </summary>
    private int numberOfAccumulations;

    /// <summary>
    /// Maxima after the difficulty multiplier and before buffs; this is the baseline BuffResources
    /// scales from.
    /// </summary>
    private MonsterResourceAmount originalMaxResources;
    private float buffAmount;

    private void Awake(){
        if(affectedByDefaultMultiplier){
            // Applied before the copies, so current and original values both include the
            // difficulty.
            maxResources.AlterBasedOnMultiplierAndRound(GameController.controller.GetCurrentDifficultyMultiplier());
        }

        resources = maxResources.Copy();
        originalMaxResources = maxResources.Copy();

        if(useResourceRepresentatorFromPool){
            resourceRepresentator = AssetPoolHandler.handler.GetNextMonsterResourceRepresentation();
        } else {
            resourceRepresentator = Instantiate(AssetPoolHandler.handler.monsterResourceRepresentationPrefab);
            CanvasController.controller.AddChildToCanvasWorldCenter(resourceRepresentator.gameObject, resourceRepresentationPosition.position, false);
        }
    }

    private void Start(){
        resourceRepresentator.gameObject.SetActive(true);
        // Armor and shield bars are set up only when their maximum is above zero.
        resourceRepresentator.InitialSetup(maxResources.armor > 0, maxResources.shield > 0, CalculateResourceRepresentatorPosition());
        resourceRepresentator.SetVisuals(resources, maxResources);
    }

    private void FixedUpdate(){
        // Repositioned every physics step so the bar follows the marker.
        CanvasController.controller.UpdateChildCanvasWorldCenterPosition(resourceRepresentator.gameObject, CalculateResourceRepresentatorPosition());
    }

    private void OnDestroy(){
        if(resourceRepresentator != null){
            if(useResourceRepresentatorFromPool){
                // A pooled bar is hidden and its effect display reset for the next monster; an
                // owned bar is destroyed.
                resourceRepresentator.Show(false);
                resourceRepresentator.monsterEffectRepresentation.Unactivate();
            } else {
                Destroy(resourceRepresentator.gameObject);
            }
        }
    }

    public void ShowResourceRepresentator(bool show){
        resourceRepresentator.Show(show);
    }

    public void TakeDamage(DamageStats damageStats){
        // Any damage resets the time speed-up.
        GameController.controller.ResetTimeSpeedUp();

        MonsterResourceAmount receivedDamage = CalculateDamage(damageStats.damage, damageStats.armorPiercing, damageStats.shieldPiercing);
        if(damageStats.overTime){
            // Over-time hits take armor and shield at once but queue their life damage.
            accumulatedDamage += receivedDamage.life;
            resources.armor -= receivedDamage.armor;
            resources.shield -= receivedDamage.shield;
            numberOfAccumulations++;

            // Only one drain coroutine runs; later hits just add to its queue and its stack count.
            if(!takingDamageOverTime){
                StartCoroutine(TakeDamageOverTime());
            }
        }else{
            resources.Remove(receivedDamage);
            UpdateStatus();
        }

        resourceRepresentator.SetVisualsWithDamageAnimation(resources, maxResources);
    }

    public void Load(MonsterResourceAmount monsterResource){
        // Replaces the values without refreshing the bar.
        resources = monsterResource;
    }
    public void Load(MonsterResourceAmount monsterResource, MonsterResourceAmount maxMonsterResource){
        resources = monsterResource;
        maxResources = maxMonsterResource;
    }

    public void Heal(float healAmount){
        HealWithoutUpdatingUI(healAmount);
        UpdateResourceRepresentatorLife();
    }

    public float HealWithoutUpdatingUI(float healAmount){
        // Capped at the missing life and returned. Example: max 100, life 90 and heal 25 apply 10.
        float actualHealAmount = Mathf.Min(healAmount, maxResources.life - resources.life);
        
        resources.life += actualHealAmount;

        return actualHealAmount;
    }

    /*
        Getters and Setters
    */
    public MonsterResourceAmount GetMonsterResources(){
        return this.resources;
    }

    public MonsterResourceAmount GetMaxMonsterResources(){
        return this.maxResources;
    }

    public float GetBuffAmount(){
        return this.buffAmount;
    }

    public MonsterResourceRepresentation GetRepresentator(){
        return this.resourceRepresentator;
    }

    public float GetLife(){
        return this.resources.life;
    }

    public float GetMaxLife(){
        return this.maxResources.life;
    }

    public bool HasFullResources(){
        // Exact float comparison of all three values.
        return resources.life == maxResources.life && resources.armor == maxResources.armor && resources.shield == maxResources.shield;
    }

    public bool ResourceRepresentatorIsVisible(){
        return resourceRepresentator.gameObject.activeSelf;
    }

    public void BuffResources(bool add, float effect){
        // Never drops below zero. Example: 0.1 minus 0.3 gives 0.
        buffAmount = Mathf.Max(0, buffAmount + (add ? effect : -effect));
        // Ratios are taken before the maxima change so they can be reapplied to the new maxima. A
        // zero maximum gives 0 instead of dividing by zero.
        float lifePercent = resources.life/maxResources.life;
        float armorPercent = maxResources.armor > 0 ? resources.armor/maxResources.armor : 0;
        float shieldPercent = maxResources.shield > 0 ? resources.shield/maxResources.shield : 0;

        maxResources.SetToPercentage(1 + buffAmount, originalMaxResources);
        resources.SetToPercentage(lifePercent, armorPercent, shieldPercent, maxResources);

        resourceRepresentator.SetVisuals(resources, maxResources);
    }

    /*
        Class Functions
    */
    public void IncreaseMaxLife(float increaseAmount){
        maxResources.life += increaseAmount;

        // The bar is refreshed only while it is shown.
        if(ResourceRepresentatorIsVisible()){
            UpdateResourceRepresentatorLife();
        }
    }

    public void RemoveLife(float removeAmount){
        GameController.controller.ResetTimeSpeedUp();
        RemoveLifeWithoutUpdatingUI(removeAmount);
        UpdateResourceRepresentatorLife();
        
    }

    public void RemoveLifeWithoutUpdatingUI(float removeAmount){
        // Life may go below zero; UpdateStatus decides whether the object is destroyed.
        resources.life -= removeAmount;
        UpdateStatus();
    }

    public float GetLifePercentageLeft(){
        return resources.life/maxResources.life;
    }

    public void UpdateResourceRepresentatorLife(){
        resourceRepresentator.UpdateLifeVisuals(resources.life, maxResources.life);
    }

    public MonsterEffectRepresentation AddMonsterEffectRepresentator(){
        return resourceRepresentator.AddEffectRepresentation();
    }

    public void Silence(bool silenced){
        resourceRepresentator.ShowSilenceIcon(silenced);
    }

    private void UpdateStatus(){
        if(resources.IsDeplete()){
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Spends damage on shield, then armor, then life. A layer loses piercingPercent of the damage,
    /// and dividing its loss by that factor gives the damage it absorbed. Example: 100 non-piercing
    /// damage against a full 30 shield costs the shield 15, which absorbs all 100. Against a 6
    /// shield, it loses 6, absorbs 40, and 60 moves on to armor and then life. Piercing sets the
    /// factor to 1, so damage is taken one for one.
    /// </summary>
    private MonsterResourceAmount CalculateDamage(float damage, bool armorPiercing, bool shieldPiercing){
        MonsterResourceAmount amountLost = new MonsterResourceAmount(0,0,0);

        float remainingDamage = damage;
        if(resources.shield > 0){
            float shieldPercent = resources.shield/maxResources.shield;
            float piercingPercent = shieldPiercing ? 1 : Mathf.Lerp(minPiercingBlock, maxPiercingBlock, shieldPercent);
            amountLost.shield = Mathf.Min(piercingPercent * remainingDamage, resources.shield);
            remainingDamage -= amountLost.shield/piercingPercent;
        }

        if(resources.armor > 0 && remainingDamage > 0){
            float armorPercent = resources.armor/maxResources.armor;
            float piercingPercent = armorPiercing ? 1 : Mathf.Lerp(minPiercingBlock, maxPiercingBlock, armorPercent);
            amountLost.armor = Mathf.Min(piercingPercent * remainingDamage, resources.armor);
            remainingDamage -= amountLost.armor/piercingPercent;
        }

        if(remainingDamage > 0){
            // Life takes whatever neither layer absorbed.
            amountLost.life = remainingDamage;
        }

        return amountLost;
    }
    
    /// <summary>
    /// Each tick removes numberOfAccumulations × max life × overTimeDamageTimeInterval, capped by
    /// what is left. The stack count resets only when the queue is empty.
    /// </summary>
    private IEnumerator TakeDamageOverTime(){
        takingDamageOverTime = true;
        while(accumulatedDamage > 0){
            yield return new WaitForSeconds(overTimeDamageTimeInterval);
            
            // Example: max life 100 and 2 stacked hits give 40 per tick, so 60 queued is drained
            // as 40, then 20.
            float tickDamage = numberOfAccumulations * maxResources.life * overTimeDamageTimeInterval;
            float lifeDecrease = Mathf.Min(accumulatedDamage, tickDamage);
            resources.life -= lifeDecrease;
            accumulatedDamage -= lifeDecrease;
            
            // Destroying the object here also ends this coroutine.
            UpdateStatus();
        }
        takingDamageOverTime = false;
        numberOfAccumulations = 0;
    }

    private Vector3 CalculateResourceRepresentatorPosition(){
        // The bar sits resourceRepresentationPositionOffset above the marker.
        return new Vector3(resourceRepresentationPosition.position.x, resourceRepresentationPosition.position.y + resourceRepresentationPositionOffset, resourceRepresentationPosition.position.z);
    }
}
