/*
 * A damager that fires pooled projectiles at the detector's prioritized monster. A detection entry
 * starts FireCoroutine unless the shooting flag shows one is already running; it fires, waits
 * fireRate and repeats while the launcher is active and a target exists, then clears the flag so
 * the next entry can restart it. Fire takes the next pooled projectile of its type, places and
 * aims it through spawnCalculator, gives it the target and damage stats, activates it and plays
 * the sound.
 */
using System.Collections;
using UnityEngine;

public class ProjectileLauncher : Damager
{
    public ProjectileType projectileType;
    public bool rotateProjectileBasedOnSpawn = true;
    public ProjectileSpawnHandler spawnCalculator;
    private bool shooting;

    protected override void Awake()
    {
        base.Awake();
        detector.monsterDetected += ReactToMonsterDetection;
    }

    private void Start()
    {
        // Each launcher enlarges the shared pool for its projectile type, and OnDestroy shrinks it
        // again; NonPooled has no pool.
        if (projectileType != ProjectileType.NonPooled)
            AssetPoolHandler.handler.ChangeProjectilePoolSize(projectileType, true);
    }

    private void OnDestroy()
    {
        // The pool is left unchanged while the game is quitting.
        if (!GameController.controller.isQuitting && projectileType != ProjectileType.NonPooled)
            AssetPoolHandler.handler.ChangeProjectilePoolSize(projectileType, false);
    }

    public override void InitialActivate()
    {
        if (spawnCalculator != null) spawnCalculator.Init();
        base.InitialActivate();
    }

    public override void Select(bool select)
    {
        // The range display includes the explosive radius when the damage is explosive;
        // deselecting also drops the panel reference.
        detector.ShowRange(select, TowerRangeType.DamageRange, damageStats.explosive, damageStats.explosiveRadius);
        if (!select) panel = null;
    }

    private void ReactToMonsterDetection(Monster monster, bool entered)
    {
        if (!shooting && entered) StartCoroutine(FireCoroutine());
    }

    protected virtual void Fire(Monster target)
    {
        var projectile = AssetPoolHandler.handler.GetNextProjectile(projectileType);
        // A pooled projectile that is still in flight is being reused, so it is made to hit before
        // it is moved.
        if (projectile.gameObject.activeSelf) projectile.TriggerHitBeforeEndDestination();
        projectile.transform.position = spawnCalculator.GetProjectileSpawnPoint(target.gameObject);
        if (rotateProjectileBasedOnSpawn) projectile.transform.rotation = spawnCalculator.GetProjectileSpawnPointRotation();
        projectile.SetDamageStats(target, damageStats);
        projectile.Activate();
        AudioHandler.handler.PlaySoundWithSoundSourceFromPool(damageSound, transform.position.z);
    }

    private IEnumerator FireCoroutine()
    {
        shooting = true;
        Monster target;
        while (active && (target = detector.GetPrioritizedMonster()) != null)
        {
            if (!detector.IsReady())
            {
                // After waiting for the detector to be ready the target is checked again, since it
                // may have died meanwhile; a skipped shot still waits fireRate.
                yield return new WaitForSeconds(detector.GetTimeUntilReady());
                if (target != null) Fire(target);
            }
            else
            {
                Fire(target);
            }

            yield return new WaitForSeconds(fireRate);
        }

        shooting = false;
    }
}
