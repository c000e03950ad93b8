/*
 * Runs one spawn point's wave. SetPath or Load supplies the route and its total length,
 * SetMonsterPool supplies the monster groups, and StartSpawningMonsters opens the portal while a
 * coroutine works through the groups in order. Each group first counts down its wait time, which
 * drains faster while the spawner is light-selected. It then spawns its monsters one at a time
 * after each type's spawn time, showing progress on a world-space fill timer. Progress lives in
 * the shared pool (activeIndex, waitTime, spawnedCount) plus passedSpawnTime, so a saved state can
 * be resumed with Load and ContinueSpawningMonsters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MonsterSpawner : MonoBehaviour {
    public Image monsterSpawnInformationObject;
    public Transform monsterSpawnInformationPosition;

    [Header("Portal Variables")]
    public float portalVisibilityDuration;
    public GameObject portal;
    public ParticleSystem portalEffect;
    public ParticleSystem portalSpawnEffect;

    [Header("Wait Time Variables")]
    public Color normalColor;
    public Color clickableColor;
    public float selectedWaitTimeMultiplier;

    [Header("Path Variables")]
    public Path[] path;

    /// <summary>
    /// Sum of all segment lengths; SetPath adds onto the current value, while Load replaces it.
    /// </summary>
    public float pathDistance {get; private set;}

    private AttackSpecification monsterPool;
    private Coroutine spawnRoutine;
    private Coroutine portalRoutine;
    /// <summary>
    /// Seconds already spent waiting on the current monster, read for saving and passed back as the
    /// head start on resume.
    /// </summary>
    private float passedSpawnTime;

    /// <summary>
    /// Rate at which group wait times drain: 1 normally, selectedWaitTimeMultiplier while
    /// light-selected.
    /// </summary>
    private float waitTimeMultiplier = 1f;
    private GameObject timerObject;
    private Image timer;
    /// <summary>
    /// True during a group wait, so LightSelect can restore the clickable colour on deselect.
    /// </summary>
    private bool waitTimeActive;

    private void Awake(){
        // Stopped up front so neither effect plays before the portal opens or a monster spawns.
        portalEffect.Stop();
        portalSpawnEffect.Stop();
    }

    /// <summary>
    /// Subscribes to the reset trigger here and unsubscribes in OnDestroy, even when the timer is
    /// gone already.
    /// </summary>
    private void Start(){
        GameController.controller.resetTrigger += Reset;

        timerObject = Instantiate(monsterSpawnInformationObject).gameObject;
        // Child 0 of the timer prefab holds the fill image that UpdateVisualTimer drives.
        timer = timerObject.transform.GetChild(0).GetComponent<Image>();
        CanvasController.controller.AddChildToCanvasWorldCenter(timerObject, monsterSpawnInformationPosition.position, false);
        // The marker is needed only for its position and is removed once the timer sits there.
        Destroy(monsterSpawnInformationPosition.gameObject);

        UpdateVisualTimer(0f);
        timerObject.SetActive(false);
    }

    private void OnDestroy(){
        GameController.controller.resetTrigger -= Reset;
        // The timer lives under the canvas, not this object, so it has to be destroyed here.
        if(timerObject != null){
            Destroy(timerObject);
        }
    }

    public void LightSelect(bool select){
        if(select){
            waitTimeMultiplier = selectedWaitTimeMultiplier;
            timer.color = normalColor;
        }else{
            waitTimeMultiplier = 1;
            timer.color = waitTimeActive ? clickableColor : normalColor;
        }
    }

    public void SetPath(Path[] path){
        this.path = path;

        // Calculate the distance of all paths that consitutes the path
        for(int p = 0; p < path.Length; p++){
            pathDistance += path[p].GetDistance();
        }

        // Calculate when each path starts and ends
        float distanceCovered = 0;
        for(int p = 0; p < path.Length; p++){
            // Example: segments of 30 and 10 give 40 in total, so the first spans 0 to 0.75 and
            // the second 0.75 to 1. Walkers compare their progress against these bounds.
            path[p].pathStartPercent = distanceCovered/pathDistance;
            distanceCovered += path[p].GetDistance();
            path[p].pathEndPercent = distanceCovered/pathDistance;
        }
    }

    public void SetMonsterPool(AttackSpecification monsterPool){
        this.monsterPool = monsterPool;
    }

    /*
        Getters and Setters
    */
    public AttackSpecification GetMonsterPool(){
        return this.monsterPool;
    }

    public int GetNotYetSpawnedMonsterCount(){
        int amount = 0;
        // Groups before activeIndex are finished, so only the rest count; a group of 5 with 2
        // spawned adds 3.
        for(int m = monsterPool.activeIndex; m < monsterPool.monsters.Length; m++){
            amount += monsterPool.monsters[m].quantity - monsterPool.monsters[m].spawnedCount;
        }
        return amount;
    }

    public float PassedSpawnTime(){
        return this.passedSpawnTime;
    }

    /*
        Class Functions
    */
    public void Load(Path[] path, float pathDistance, AttackSpecification monsterPool, float passedSpawnTime){
        // Restores saved state without starting anything; ContinueSpawningMonsters resumes
        // afterwards.
        this.path = path;
        this.pathDistance = pathDistance;
        this.monsterPool = monsterPool;
        this.passedSpawnTime = passedSpawnTime;
    }

    public void ContinueSpawningMonsters(float passedSpawnTime){
        // A spawner with nothing left to spawn does not reopen its portal.
        if(GetNotYetSpawnedMonsterCount() > 0){
            StartSpawningMonsters(passedSpawnTime);
        }
    }

    /// <summary>
    /// initialSpeedUp is the number of seconds already waited on the first monster.
    /// </summary>
    public void StartSpawningMonsters(float initialSpeedUp = 0){
        portalRoutine = StartCoroutine(TogglePortalAnimation(true));
        spawnRoutine = StartCoroutine(SpawnMonsters(initialSpeedUp));
    }

    public void QuitSpawningMonsters(){
        // A portal still opening would otherwise show itself after it was closed.
        if(portalRoutine != null){
            StopCoroutine(portalRoutine);
        }
        if(spawnRoutine != null){
            StopCoroutine(spawnRoutine);

            UpdateVisualTimer(0f);
            timerObject.SetActive(false);
        }
        // The portal is closed whether or not spawning was running.
        StartCoroutine(TogglePortalAnimation(false));
    }

    /// <summary>
    /// Clears pathDistance so the next SetPath adds onto zero, and the head start of a monster
    /// left in the portal.
    /// </summary>
    private void Reset(){
        pathDistance = 0;
        passedSpawnTime = 0;

        QuitSpawningMonsters();
    }

    private void UpdateVisualTimer(float percent){
        if(timer != null){
            timer.fillAmount = percent;
        }
    }

    private IEnumerator SpawnMonsters(float passedSpawnTime = 0){
        timerObject.SetActive(true);

        float passedTime = passedSpawnTime;

        while(monsterPool.activeIndex < monsterPool.monsters.Length){
            // ---------------------------------------- Timer Wait ------------------------------------
            float totalWaitTime = monsterPool.monsters[monsterPool.activeIndex].waitTime;
            if(totalWaitTime > 0){
                timer.color = clickableColor;
                waitTimeActive = true;

                // Yielding first spreads the countdown over frames, and waitTime can end slightly
                // below zero. Example: 10 seconds in total with 4 left fills the timer to 0.6.
                while(monsterPool.monsters[monsterPool.activeIndex].waitTime > 0){
                    yield return null;

                    monsterPool.monsters[monsterPool.activeIndex].waitTime -= waitTimeMultiplier * Time.deltaTime;
                    UpdateVisualTimer(1f - monsterPool.monsters[monsterPool.activeIndex].waitTime/totalWaitTime);
                }

                waitTimeActive = false;
                timer.color = normalColor;
            }

            // ------------------------------- Monster Spawner per Type -------------------------------
            while(monsterPool.monsters[monsterPool.activeIndex].spawnedCount < monsterPool.monsters[monsterPool.activeIndex].quantity){
                Monster monsterObject = PrefabController.controller.monsters[monsterPool.monsters[monsterPool.activeIndex].monsterType];

                // Wait before spawning each monster
                if(monsterObject.spawnTime > 0){
                    // passedTime shortens only the first monster after a resume; it stays below
                    // spawnTime, as passedSpawnTime is cleared after each spawn and on reset.
                    for(float t = 0;t < 1;t += Time.deltaTime/(monsterObject.spawnTime - passedTime)){
                        // Example: spawnTime 3, head start 1 and t 0.5 give 2 seconds passed; t
                        // grows by deltaTime over the 2 remaining seconds.
                        this.passedSpawnTime = passedTime + t * (monsterObject.spawnTime - passedTime);
                        UpdateVisualTimer(t);
                        yield return null;
                    }
                }

                UpdateVisualTimer(1f);

                // Every monster appears at the first control point of the first segment.
                Monster monster = Instantiate(monsterObject, path[0].controlPoints[0], Quaternion.identity);

                monster.SetSpawn(path, pathDistance);
                monster.Activate();

                // Counts live in the shared pool, so saves and GetNotYetSpawnedMonsterCount see
                // them at once.
                monsterPool.monsters[monsterPool.activeIndex].spawnedCount++;
                passedTime = 0;
                this.passedSpawnTime = 0;

                PlayMonsterPortalSpawnAnimation();
            }

            monsterPool.activeIndex++;
        }

        // All groups are done: the portal closes and the timer hides.
        StartCoroutine(TogglePortalAnimation(false));
        UpdateVisualTimer(0f);
        timerObject.SetActive(false);
    }

    private IEnumerator TogglePortalAnimation(bool open){
        // Pools marked dontSpawnFromPortal get no portal visuals or sounds.
        if(!monsterPool.dontSpawnFromPortal){
            if(open){
                AudioHandler.handler.PlayMonsterPortalSound(true, transform.position);
                portalEffect.Play();
                // The portal object shows only portalVisibilityDuration after the effect starts.
                yield return new WaitForSeconds(portalVisibilityDuration);
                portal.SetActive(true);
            }else{
                AudioHandler.handler.PlayMonsterPortalSound(false, transform.position);
                portal.SetActive(false);
                portalEffect.Stop();
            }
        }
    }

    private void PlayMonsterPortalSpawnAnimation(){
        if(!monsterPool.dontSpawnFromPortal){
            portalSpawnEffect.Play();
            AudioHandler.handler.PlayMonsterPortalSpawnSound(transform.position);
        } else {
            // Without a portal, each spawn plays the last boss jingle instead.
            AudioHandler.handler.PlayLastBossJingle();
        }
    }
}
