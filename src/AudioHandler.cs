/*
 * Plays all game audio through dedicated AudioSources and two round-robin source pools, which
 * Start adds as components on this object. The first instance becomes the static handler and
 * survives scene loads. Start also caches the main camera and subscribes to the game controller's
 * time-of-day and reset events. Position-based sounds scale their volume by how far a world z
 * value lies from the camera's z plus locationOffset, and Update applies this every frame to the
 * seaside, forest and mountain ambience. Looping sounds run as coroutines whose handles are kept
 * in fields, so that stop calls and Reset can halt them.
 */
using System.Collections;
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; game code calls the Play methods through this static field.
    /// </summary>
    public static AudioHandler handler;

    [Header("UI Sounds")]
    public AudioSource uiSoundPlayer;
    public AudioSource uiJinglePlayer;
    public AudioSource uiIncrementalPitchSoundPlayer; // this player will be used for number counter, star, and levelbar sounds so it shouldnt be used any other sounds rather than these.
    public AudioClipSetup paperFlickClip;
    public AudioClipSetup paperFlickReversedClip;
    public AudioClipSetup addSettlerClip;
    public AudioClipSetup removeSettlerClip;
    public AudioClipSetup levelUpPlayerSound;
    public AudioClipSetup levelUpTowerSound;
    public AudioClipSetup newBuildingBuiltClip;
    public AudioClipSetup newBuildingUnlockedClip;
    public AudioClipSetup gameOverVictoryJingle;
    public AudioClipSetup gameOverLossJingle;
    public AudioClipSetup achievementJingle;
    public AudioClipSetup goldStarJingle;
    public AudioClipSetup lastBossJingle;
    /// <summary>
    /// Its playing flag is the loop condition of RepeatUiSound.
    /// </summary>
    public RepeatWhilePlayingClipSetup tutorialTextSound;
    public IncrementalPitchAudioClip numberCounterClip;
    public IncrementalPitchAudioClip levelBarClip;
    public IncrementalPitchAudioClip starClip;
    /// <summary>
    /// The counter accumulates scroll amounts and plays one click each time it passes the
    /// threshold.
    /// </summary>
    public ThresholdedAudioClipSetup scrollClip;

    [Header("Building Sounds")]
    public AudioSource buildingSoundPlayer;
    public LocationBasedAudioClipSetup groundImpactClip;
    public LocationBasedAudioClipSetup buildingDestruction;
    public LocationBasedAudioClipSetup monsterPortalSpawnClip;
    public LocationBasedAudioClipSetup churchBellClip;
    public LocationBasedAudioClipSetup timeSpeedUpClip;
    public LocationBasedAudioClipSetup timeSlowDownClip;

    [Header("Resource Sounds")]
    public AudioSource resourceChangeSoundPlayer;
    /// <summary>
    /// PlayResourceChangeSound picks the pitch range on each call from the situation it is given.
    /// </summary>
    public SituationalAudioClipSetup resourceChangeClip;

    [Header("LocationBased Sounds")]
    public AudioSource seasideSoundPlayer;
    public LocationBasedAudioClipSetup seasideClip;

    public AudioSource forestSoundPlayer;
    /// <summary>
    /// clip plays by day and clip2 by night, as chosen in ChangeForestClipBasedOnTime.
    /// </summary>
    public StateBasedAudioClipSetup forestClip;
    public AudioClipSetup forestRainClip;

    public AudioSource mountainSoundPlayer;
    public LocationBasedAudioClipSetup mountainClip;

    public AudioSource lastDefenceSoundPlayer;
    public LocationBasedAudioClipSetup lastDefenceLaserClip;
    /// <summary>
    /// Non-null while the laser volume follows its position; it also keeps a running laser from
    /// being restarted.
    /// </summary>
    Coroutine lastDefenceSoundRoutine;

    public AudioSource monsterPortalSoundPlayer;
    public LocationBasedAudioClipSetup monsterPortalAmbianceClip;
    Coroutine monsterPortalSoundRoutine;

    [Header("AudioSource Pool")]
    public MultipleAudioSourceSetup audioSourcePool;
    /// <summary>
    /// Used by RepeatSound for the repeating monster sounds; Reset stops all of its sources.
    /// </summary>
    public MultipleAudioSourceSetup monsterSourcePool;
    /// <summary>
    /// Added to the camera z before measuring distance, so full volume falls at world z equal to
    /// camera z plus this value.
    /// </summary>
    public static float locationOffset = 22f;

    [Header("Misc Sounds")]
    public AudioSource miscSoundPlayer;
    public AudioClipSetup morningClip;
    public MultipleAudioClipSetup thunderClip;
    public IncrementalPitchAudioClip landPathDissapear;
    public LocationBasedAudioClipSetup natureThump;
    public LocationBasedAudioClipSetup lastBossDestructionAttack;

    [Header("Monster Sounds")]
    public RepeatAudioClip[] monsterClips;
    public LocationBasedAudioClipSetup monsterDeathByLastDefenceSound;
    public LocationBasedAudioClipSetup mosterHeal;


    [Header("Constrain Variables")] // Those variables are used to say unchangeble or considerably limited variable.
    public float fadeOutAudioDuration;
    Coroutine fadeOutRoutine;
    Coroutine jingleFadeRoutine;
    Camera mainCamera;
    float rainMultiplier = 1f; // This is used for handling  oversounding event that is forestClip.

    void Awake()
    {
        // A later copy destroys itself, which leaves the first instance as handler.
        if (handler == null)
        {
            handler = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        mainCamera = Camera.main;
        // These subscriptions rely on GameController.controller existing before this Start runs.
        GameController.controller.timeChange += ChangeForestClipBasedOnTime;
        GameController.controller.resetTrigger += Reset;

        // Both pools must be built before any pooled Play call, since those calls index into
        // instances.
        SetupMultipleAudioClip(audioSourcePool);
        SetupMultipleAudioClip(monsterSourcePool);
    }


    void Update()
    {
        // Each ambience loop is rescaled every frame as the camera moves; for example, distance 40
        // and a camera point 10 units from referencePoint give 1 - 10/40 = 0.75 of the clip
        // volume.
        seasideSoundPlayer.volume = seasideClip.volume * CalculateLocationVolume(seasideClip.referencePoint, seasideClip.distance);
        // While it rains, rainMultiplier 50 stretches the forest's range, so with distance 40 a
        // point 100 units away still gets 1 - 100/2000 = 0.95.
        forestSoundPlayer.volume = forestClip.volume * CalculateLocationVolume(forestClip.referencePoint, rainMultiplier * forestClip.distance);
        mountainSoundPlayer.volume = mountainClip.volume * CalculateLocationVolume(mountainClip.referencePoint, mountainClip.distance);
    }

    public void SetMainVolume(float volume)
    {
        // Sets the global listener volume, which scales every source, the pools included.
        AudioListener.volume = volume;
    }

    /// <summary>
    /// Plays on the pool's current source and then advances; once the pool wraps, a new sound
    /// replaces whatever that source was still playing.
    /// </summary>
    public void PlaySoundWithSoundSourceFromPool(LocationBasedAudioClipSetup clip, float worldPosition, float volumeMultiplier = 1f)
    {
        AudioSource source = audioSourcePool.instances[audioSourcePool.index];

        PlayLocationSoundWithPitchVariation(source, clip.clip, volumeMultiplier * clip.volume, clip.distance, clip.pitchVariation, worldPosition);

        audioSourcePool.index = (audioSourcePool.index + 1) % audioSourcePool.count;
    }

    /// <summary>
    /// Same walk over the monster pool, returning the source so that RepeatSound can keep it and
    /// stop it later.
    /// </summary>
    public AudioSource PlaySoundWithSoundSourceFromMonsterPool(LocationBasedAudioClipSetup clip, float worldPosition, float volumeMultiplier = 1f)
    {
        AudioSource source = monsterSourcePool.instances[monsterSourcePool.index];

        PlayLocationSoundWithPitchVariation(source, clip.clip, volumeMultiplier * clip.volume, clip.distance, clip.pitchVariation, worldPosition);

        monsterSourcePool.index = (monsterSourcePool.index + 1) % monsterSourcePool.count;

        return source;
    }

    /// <summary>
    /// Resets rainMultiplier, so a day or night change also ends the rain's widened range, then
    /// restarts the forest loop with the day or night clip.
    /// </summary>
    public void ChangeForestClipBasedOnTime(bool day, bool lastDay=false)
    {
        // There is the possibility that the forest oversound event (which is the raining) are not stopped, so just switching the clip to new one.
        rainMultiplier = 1f;
        forestSoundPlayer.clip = day ? forestClip.clip : forestClip.clip2;
        forestSoundPlayer.Play();
    }

    public void SetForestSoundToRain()
    {
        // Widens the forest's volume range; see Update.
        rainMultiplier = 50f;
        forestSoundPlayer.clip = forestRainClip.clip;
        forestSoundPlayer.Play();
    }

    public void PlayThunderSound(float volumeMultiplier)
    {
        // Picks one of the thunder clips at random and scales its volume by the caller's factor.
        PlaySoundWithPitchVariation(miscSoundPlayer, thunderClip.GetRandomClip(), volumeMultiplier);
    }

    public void PlayPaperFlickSound(bool reversed)
    {
        PlaySoundWithPitchVariation(uiSoundPlayer, reversed ? paperFlickReversedClip : paperFlickClip);
    }

    public void PlayAddSettlerSound(bool add)
    {
        PlaySoundWithPitchVariation(uiSoundPlayer, add ? addSettlerClip : removeSettlerClip);
    }

    public void PlayLevelUpPlayerSound()
    {
        PlaySound(uiJinglePlayer, levelUpPlayerSound);
    }

    public void PlayLevelUpTowerSound()
    {
        PlaySound(uiJinglePlayer, levelUpTowerSound);
    }

    public void PlayAchievementJingle()
    {
        PlaySound(uiJinglePlayer, achievementJingle);
    }

    public void PlayGoldStarJingle()
    {
        PlaySound(uiJinglePlayer, goldStarJingle);
    }

    public void PlayLastBossJingle()
    {
        PlaySound(uiJinglePlayer, lastBossJingle);
    }

    public void PlayScrollSound(float counterIncrement)
    {
        // Example with threshold 1 and increments of 0.4: the counter goes 0.4, 0.8, 1.2, then the
        // click plays and 0.2 carries over; one increment above twice the threshold still plays
        // only one click.
        scrollClip.counter += counterIncrement;
        if (scrollClip.counter > scrollClip.threshold)
        {
            scrollClip.counter -= scrollClip.threshold;
            PlaySound(uiSoundPlayer, scrollClip.setup);
        }
    }

    public void PlayNewBuildingClip(bool newBuildingUnlocked)
    {
        PlaySound(uiSoundPlayer, newBuildingUnlocked ? newBuildingUnlockedClip : newBuildingBuiltClip);
    }

    public void PlayNumberCounterSound(int count, int multiplier)
    {
        // Pitch rises linearly with count; for example, pitchStep 0.05, multiplier 2 and count 3
        // give 1 + 2 * 0.05 * 3 = 1.3.
        PlayIncrementalPitchClip(uiIncrementalPitchSoundPlayer, numberCounterClip, 1f + multiplier*numberCounterClip.pitchStep * count);
    }

    public void PlayTutorialTextSound(bool play)
    {
        tutorialTextSound.playing = play;
        // Each true call starts another RepeatUiSound routine; a false call lets running routines
        // end after their current wait.
        if (play) StartCoroutine(RepeatUiSound(uiSoundPlayer, tutorialTextSound));
    }

    public void PlayPathDisappearSound(Vector3 position, int count)
    {
        // Alternates between slots 0 and 1 by the parity of count and leaves the pool index alone;
        // volume falls off over a fixed 40 units, and pitch climbs by pitchStep per count.
        AudioSource source = audioSourcePool.instances[count % 2];
        source.clip = landPathDissapear.clip;
        source.volume = landPathDissapear.volume * CalculateLocationVolume(position.z, 40f);
        source.pitch = 1f + count * landPathDissapear.pitchStep;
        source.Play();
    }

    public void PlayNatureThumpSound(Vector3 worldPosition)
    {
        // Slots 0 and 1 are left to PlayPathDisappearSound, so this cycles index over count-2 and
        // then shifts by 2. It needs count greater than 2. It also overwrites the shared index
        // that the other pooled sounds use.
        audioSourcePool.index = (audioSourcePool.index + 1) % (audioSourcePool.count-2);
        AudioSource source = audioSourcePool.instances[audioSourcePool.index+2];

        PlayLocationSoundWithPitchVariation(source, natureThump.clip, 1f * natureThump.volume, natureThump.distance, natureThump.pitchVariation, worldPosition.z);
    }

    public void PlayLevelBarSound(bool play, bool stop, float progress)
    {
        // Progress 0 keeps pitch 1 and progress 1 reaches 1 + maxPitch; play and stop let the
        // level bar start and end the sound on the same source.
        PlayIncrementalPitchClip(uiIncrementalPitchSoundPlayer, levelBarClip, 1f + progress*levelBarClip.maxPitch, play, stop);
    }

    public void PlayStarSound(int count)
    {
        // Pitch grows with the star count; for example, pitchStep 0.1 and count 2 give 1.2.
        PlayIncrementalPitchClip(uiIncrementalPitchSoundPlayer,starClip, 1f+ count* starClip.pitchStep);
    }

    public void PlayBuildingSound(AudioClipSetup clip)
    {
        if (fadeOutRoutine != null)
        {
            StopCoroutine(fadeOutRoutine);
            fadeOutRoutine = null;
        }
        // If the same clip is already playing, only restore volume after a cancelled fade, so the
        // clip keeps its position instead of restarting.
        if (buildingSoundPlayer.clip == clip.clip && buildingSoundPlayer.isPlaying) buildingSoundPlayer.volume = clip.volume;
        else PlaySound(buildingSoundPlayer, clip);
    }

    public void StopBuildingSound()
    {
        // The routine is stored so PlayBuildingSound can cancel the fade, as PlaySound cancels a
        // jingle's fade.
        if (buildingSoundPlayer.isPlaying) fadeOutRoutine = StartCoroutine(StopSound(buildingSoundPlayer));
    }

    public void StopUiJingle()
    {
        // Stored so that PlaySound can cancel this fade when a new jingle starts.
        if (uiJinglePlayer.isPlaying) jingleFadeRoutine = StartCoroutine(StopSound(uiJinglePlayer));
    }

    public void PlayGroundImpactSound(Vector3 position)
    {
        PlaySoundWithSoundSourceFromPool(groundImpactClip, position.z);
    }

    public void PlayMonsterPortalSpawnSound(Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(monsterPortalSpawnClip, worldPosition.z);
    }

    public void PlayChurchBellSound(Vector3 worldPosition, float volume)
    {
        PlaySoundWithSoundSourceFromPool(churchBellClip, worldPosition.z, volume);
    }

    public void PlayTimeSpeedSound(bool speedUp, Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(speedUp? timeSpeedUpClip : timeSlowDownClip, worldPosition.z);
    }

    public void PlayResourceChangeSound(SituationalAudioType situation, Vector3 worldPosition)
    {
        PlaySituationalSound(resourceChangeSoundPlayer, resourceChangeClip, situation, worldPosition.z);
    }

    public void PlayMorningSound()
    {
        PlaySound(miscSoundPlayer, morningClip);
    }

    public void PlayGameOverJingle(bool victory)
    {
        PlaySound(uiJinglePlayer, victory? gameOverVictoryJingle : gameOverLossJingle);
    }

    public void PlayBuildingDestructionSound(Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(buildingDestruction, worldPosition.z);
    }

    public void PlayLastDefenceMonsterKillSound(Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(monsterDeathByLastDefenceSound, worldPosition.z);
    }

    public void PlayLastBossDestructionSound(Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(lastBossDestructionAttack, worldPosition.z);
    }

    public void PlayMonsterHealSound(Vector3 worldPosition)
    {
        PlaySoundWithSoundSourceFromPool(mosterHeal, worldPosition.z);
    }

    public void PlayMonsterSound(MonsterSound type, int diff)
    {
        RepeatAudioClip monsterClip = monsterClips[(int)type];
        
        monsterClip.counter+=diff;
        // Counts active requesters per sound type. The first rise above zero starts RepeatSound,
        // and only a return to exactly zero stops it along with the source it last played.
        // Example: +1, +1, -1 keeps it going, and a further -1 stops it.
        if (monsterClip.counter > 0 && monsterClip.updateRoutine == null) monsterClip.updateRoutine = StartCoroutine(RepeatSound(monsterClip, monsterClip.repeatTimeMultiplier));
        else if (monsterClip.counter == 0 && monsterClip.updateRoutine != null)
        {
            StopCoroutine(monsterClip.updateRoutine);
            monsterClip.updateRoutine = null;
            if (monsterClip.currentSource != null)
            {
                monsterClip.currentSource.Stop();
                monsterClip.currentSource = null;
            }
        }
    }

    public void PlayLastDefenceLaserSound(bool play, Vector3 position)
    {
        // The position is stored even when play is false or the routine is already running;
        // UpdateLocationSound reads it every frame, so the laser volume follows later calls.
        lastDefenceLaserClip.referencePoint = position.z;
        if (play)
        {
            // Only the first play call starts the clip; repeated calls just update the position.
            if (lastDefenceSoundRoutine == null)
            {
                lastDefenceSoundPlayer.clip = lastDefenceLaserClip.clip;
                lastDefenceSoundPlayer.Play();
                lastDefenceSoundRoutine = StartCoroutine(UpdateLocationSound(lastDefenceSoundPlayer, lastDefenceLaserClip));
            }
        }
        else if (lastDefenceSoundRoutine != null)
        {
            StopCoroutine(lastDefenceSoundRoutine);
            lastDefenceSoundPlayer.Stop();
            lastDefenceSoundRoutine = null;
        }
    }

    public void PlayMonsterPortalSound(bool play, Vector3 position)
    {
        // Same scheme as the laser: each call refreshes the position, and the volume routine reads
        // it every frame.
        monsterPortalAmbianceClip.referencePoint = position.z;
        if (play)
        {
            if (monsterPortalSoundRoutine == null)
            {
                monsterPortalSoundPlayer.clip = monsterPortalAmbianceClip.clip;
                monsterPortalSoundPlayer.Play();
                monsterPortalSoundRoutine = StartCoroutine(UpdateLocationSound(monsterPortalSoundPlayer, monsterPortalAmbianceClip));
            }
        }
        else if (monsterPortalSoundRoutine != null)
        {
            StopCoroutine(monsterPortalSoundRoutine);
            monsterPortalSoundPlayer.Stop();
            monsterPortalSoundRoutine = null;
        }
    }

    void SetupMultipleAudioClip(MultipleAudioSourceSetup setup)
    {
        setup.instances = new AudioSource[setup.count];
        for (int i = 0; i < setup.count; i++)
        {
            // Sources are added to this object, so distance is expressed only through the computed
            // volume.
            setup.instances[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            setup.instances[i].playOnAwake = false;
        }
    }

    void PlaySound(AudioSource audioSource, AudioClipSetup clip)
    {
        // A new jingle stops the last one's fade, which would otherwise stop it too.
        if (audioSource == uiJinglePlayer && jingleFadeRoutine != null) StopCoroutine(jingleFadeRoutine);
        audioSource.clip = clip.clip;
        audioSource.volume = clip.volume;
        // Pitch goes back to 1 because shared players such as uiSoundPlayer are also used by the
        // pitch-varied methods.
        audioSource.pitch = 1f;
        audioSource.Play();
    }

    void PlaySoundWithPitchVariation(AudioSource audioSource, AudioClipSetup clip, float volumeMultiplier = 1f)
    {
        audioSource.clip = clip.clip;
        audioSource.volume = volumeMultiplier*clip.volume;
        // Random.Range on floats includes both ends, so a range of (1, 1) gives a fixed pitch.
        audioSource.pitch = Random.Range(clip.pitchVariation.x, clip.pitchVariation.y);
        audioSource.Play();
    }

    void PlayLocationSoundWithPitchVariation(AudioSource audioSource, AudioClip clip, float volume, float distance, Vector2 pitchVariation, float zPosition)
    {
        audioSource.clip = clip;
        audioSource.volume = volume * CalculateLocationVolume(zPosition, distance);
        audioSource.pitch = Random.Range(pitchVariation.x, pitchVariation.y);
        audioSource.Play();
    }

    void PlayIncrementalPitchClip(AudioSource audioSource, IncrementalPitchAudioClip clip, float pitch, bool play=true, bool stop = false)
    {
        audioSource.clip = clip.clip;
        audioSource.volume = clip.volume;
        audioSource.pitch = pitch;
        // Both flags are checked, so play and stop together start the source and stop it at once;
        // with neither set, only clip, volume and pitch change.
        if (play) audioSource.Play();
        if (stop) audioSource.Stop();
    }

    void PlaySituationalSound(AudioSource audioSource, SituationalAudioClipSetup clip, SituationalAudioType situation, float zPosition)
    {
        audioSource.clip = clip.clip;
        audioSource.volume = clip.volume * CalculateLocationVolume(zPosition, clip.distance);
        // A situation not listed here keeps the source's previous pitch.
        switch (situation)
        {
            case SituationalAudioType.negative:
                audioSource.pitch = Random.Range(clip.negativePitchVariation.x, clip.negativePitchVariation.y);
                break;
            case SituationalAudioType.neutral:
                audioSource.pitch = Random.Range(clip.neutralPitchVariation.x, clip.neutralPitchVariation.y);
                break;
            case SituationalAudioType.positive:
                audioSource.pitch = Random.Range(clip.positivePitchVariation.x, clip.positivePitchVariation.y);
                break;
            default:
                break;
        }
        audioSource.Play();
    }

    float CalculateLocationVolume(float referencePoint, float maxDistance)
    {
        // Linear falloff from 1 at distance zero to 0 at maxDistance, and below zero past it. For
        // example, camera z 0, offset 22, reference 30 and maxDistance 40 give 1 - 8/40 = 0.8. It
        // needs mainCamera, which Start sets.
        return 1f - Mathf.Abs(mainCamera.transform.position.z+locationOffset - referencePoint) / maxDistance;
    }

    IEnumerator UpdateLocationSound(AudioSource audioSource, LocationBasedAudioClipSetup clip)
    {
        // Runs until its owner or Reset stops it, reading referencePoint again each frame so that
        // position updates take effect.
        while (true)
        {
            audioSource.volume = clip.volume * CalculateLocationVolume(clip.referencePoint, clip.distance);
            yield return null;
        }
    }

    IEnumerator RepeatSound(RepeatAudioClip clip, float delayMultiplier)
    {
        while (true)
        {
            clip.currentSource = PlaySoundWithSoundSourceFromMonsterPool(clip.clipSetup, clip.clipSetup.referencePoint);
            // Waits one clip length times the multiplier: 1 restarts just as the clip ends, and
            // 0.5 overlaps two plays on different pool sources.
            yield return new WaitForSeconds(clip.clipSetup.clip.length* delayMultiplier);
        }
    }

    IEnumerator StopSound(AudioSource audioSource)
    {
        float startVolume = audioSource.volume;
        // Linear fade from the starting volume over fadeOutAudioDuration seconds; with 0.5
        // seconds, the volume is about half after 0.25 seconds. Stop runs only if the routine is
        // not cancelled first.
        for (float t = 0f; t < 1f; t += Time.deltaTime / fadeOutAudioDuration)
        {
            audioSource.volume = (1f - t) * startVolume;
            yield return null;
        }
        audioSource.Stop();
    }

    IEnumerator RepeatUiSound(AudioSource audioSource, RepeatWhilePlayingClipSetup clipSetup)
    {
        audioSource.clip = clipSetup.clip;
        audioSource.volume = clipSetup.volume;
        audioSource.loop = true;
        audioSource.Play();
        while (clipSetup.playing)
        {
            // A UI sound may have given the shared uiSoundPlayer another clip, so the tutorial
            // loop puts its own clip back.
            if (audioSource.clip != clipSetup.clip)
            {
                audioSource.clip = clipSetup.clip;
                audioSource.loop = true;
                audioSource.Play();
            }
            // A new random pitch is chosen once per clip length.
            audioSource.pitch = Random.Range(clipSetup.pitchVariation.x, clipSetup.pitchVariation.y);
            yield return new WaitForSeconds(clipSetup.clip.length);
        }
        // Clearing loop lets the current pass finish and stop on its own.
        audioSource.loop = false;
    }

    private void Reset() 
    {
        // This also halts the portal and fade routines, but their Coroutine fields are not cleared
        // and their sources are not stopped here.
        base.StopAllCoroutines();

        // The last defence skips its own stop while resetting, so its laser is stopped here.
        lastDefenceSoundPlayer.Stop();
        // Cleared so that the next PlayLastDefenceLaserSound(true) starts the laser again.
        lastDefenceSoundRoutine = null;

        foreach(var clip in monsterClips)
        {
            // The coroutines were already halted above; dropping their handles lets the next
            // positive PlayMonsterSound start fresh.
            clip.counter = 0;
            clip.updateRoutine = null;
        }

        // reset all used source
        foreach(var source in monsterSourcePool.instances)
        {
            // Stops whatever the monster pool sources are still playing.
            source.Stop();
        }

    }
}
