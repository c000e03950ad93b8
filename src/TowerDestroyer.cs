/*
 * Periodically takes down one tower in range while its monster lives. Start creates an optional
 * particle instance and starts a coroutine that fills the effect timer over destructionCooldown
 * and then acts. Each action takes one Building-tagged collider within range and, depending on
 * which prefab is set, fires projectiles at it, plays the particle effect and destroys it, or
 * destroys it directly. The particle instance is not parented and is destroyed with this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerDestroyer : MonsterEffect
{
    [Header("Projectile Based Setup Variables")]
    public MonsterProjectile projectilePrefab;
    public Transform[] projectileSpawnPoints;

    [Header("Effect Based Setup Variables")]
    public ParticleSystem effectPrefab;
    private ParticleSystem effect;

    [Header("Destruction Setup Variables")]
    public float destructionCooldown;
    public float range;
    public bool lastBossDestructionPower;

    [Header("Sound")]
    public LocationBasedAudioClipSetup projectileSound;

    private Coroutine destroyerRoutine;
    private int layerMask;

    private void Start()
    {
        if(effectPrefab != null)
        {
            effect = Instantiate(effectPrefab);
            // One instance is reused for every destruction, so it stays stopped until it is moved
            // onto a target.
            effect.Stop();
        }

        StartDestroying();
        // Only bit 11 is set, so overlap queries see that one layer only.
        layerMask = 1 << 11;
    }

    private void OnDestroy()
    {
        if (effect != null)
        {
            Destroy(effect.gameObject);
        }
    }

    public override string GetDescription()
    {
        return "Destroys a tower in range every " + destructionCooldown + " s.";
    }

    public override float GetEffect()
    {
        return range;
    }

    public override MonsterEffectType GetMonsterType()
    {
        return MonsterEffectType.Destroyer;
    }

    private IEnumerator DestroyTowers()
    {
        while (true)
        {
            //Be destroying when we have reached full cd;
            //Cd time will be set to 0 at certain events, for example a save.
            float t = cdStartTimer;
            // This uses the same cooldown scheme as the healer. A loaded fraction of 0.25 with a
            // destructionCooldown of 8 leaves about 6 s, and every later cycle starts from 0.
            while (t < 1)
            {
                effectRepresentator.UpdateEffectTimer(t);
                yield return null;
                t += Time.deltaTime / destructionCooldown;
            }

            cdStartTimer = 0;
            DestroyRandomTower();
        }
    }

    private void DestroyRandomTower()
    {
        if (!IsSilenced())
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, range, layerMask);

            foreach (Collider col in colliders)
            {
                if (col.gameObject.tag == "Building")
                {
                    Building building = col.gameObject.GetComponent<Building>();

                    // Projectiles take priority over the particle effect, and with neither set the
                    // building is destroyed immediately.
                    if (projectilePrefab != null)
                    {
                        ShootProjectileAtBuilding(building);
                    }
                    else if(effect != null)
                    {
                        SpawnEffectAtBuilding(building);
                    }
                    else
                    {
                        building.DestroyBuilding(false, false);
                    }

                    // The loop stops at the first building found, so at most one tower is targeted
                    // per cycle, and none when nothing is in range.
                    break;
                }
            }
        }
    }

    private void StopDestroying()
    {
        StopCoroutine(destroyerRoutine);
        destroyerRoutine = null;
        effectRepresentator.UpdateEffectTimer(0);
    }

    private void StartDestroying()
    {
        destroyerRoutine = StartCoroutine(DestroyTowers());
    }

    private void ShootProjectileAtBuilding(Building building)
    {
        if (building != null)
        {
            for (int i = 0; i < projectileSpawnPoints.Length; i++)
            {
                MonsterProjectile proj = Instantiate(projectilePrefab, projectileSpawnPoints[i].position, projectileSpawnPoints[i].rotation);
                // Only the projectile from the first spawn point gets true as its second argument.
                proj.SetTarget(building, i == 0);
            }

            if (projectileSound.clip != null)
            {
                AudioHandler.handler.PlaySoundWithSoundSourceFromPool(projectileSound, transform.position.z, 1f);
            }
        }
    }

    private void SpawnEffectAtBuilding(Building building)
    {
        //Slightly change the y position of the particle effect to avoid y-sorting issues due to
        //same y value as building.
        if (building != null)
        {
            effect.transform.position = new Vector3(building.transform.position.x, building.transform.position.y * 1.001f, building.transform.position.z);

            effect.Play();
            // The last argument passes lastBossDestructionPower, whereas the direct path in
            // DestroyRandomTower passes false.
            building.DestroyBuilding(false, lastBossDestructionPower);
        }
    }
}
