/*
 * Queues achievement pop-ups and shows them one after another under a content node, then removes
 * them all after a delay. AddAchievementPopUps builds hidden entries and starts the show coroutine
 * if none is running. That coroutine reveals entries from popUpIndex onward, spaced in time, and
 * then starts the clear coroutine, which destroys every entry and resets the list, the index and
 * the active state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementPopUpHandler : MonoBehaviour {

    public GameObject contentNode;
    public AchievementEntry achievementPopUpPrefab;
    public float startOffset;
    public float additionalAchievementOffset;
    public float achievementMultiplePopUpDelay;
    public float clearDelay;

    private int popUpIndex;
    private List<AchievementEntry> achievementPopUps;
    private Coroutine showRoutine;
    private Coroutine clearRoutine;

    void Awake() {
        ResetAchievementPopUps();
    }

    public void AddAchievementPopUps(List<Achievement> achievements) {
        // The object is activated first because Awake and each clear leave it inactive, and
        // coroutines cannot be started on an inactive object.
        gameObject.SetActive(true);
        foreach (Achievement a in achievements) {
            AchievementEntry achievementPopUp = Instantiate(achievementPopUpPrefab);
            achievementPopUp.SetInformation(a, false);
            achievementPopUp.gameObject.SetActive(false);
            achievementPopUps.Add(achievementPopUp);
        }
        // A new batch cancels a pending clear, so pop-ups already on screen stay up and are
        // removed together with the new ones.
        if (clearRoutine != null) {
            StopCoroutine(clearRoutine);
            clearRoutine = null;
        }
        // A running show coroutine picks up the new entries itself, because its loop rechecks the
        // list count after each wait.
        if (showRoutine == null) {
            showRoutine = StartCoroutine(ShowAchievementPopUps());
        }
    }

    private IEnumerator ShowAchievementPopUps() {
        while (popUpIndex < achievementPopUps.Count) {
            AudioHandler.handler.PlayAchievementJingle();
            AchievementEntry achievementPopUp = achievementPopUps[popUpIndex];
            achievementPopUp.gameObject.SetActive(true);
            achievementPopUp.transform.SetParent(contentNode.transform, false);
            // Each pop-up sits one step below the previous one: with startOffset 40 and
            // additionalAchievementOffset 100, index 2 lands at y = -240.
            achievementPopUp.transform.localPosition = new Vector3(0f, -startOffset - (popUpIndex * additionalAchievementOffset), 0f);
            popUpIndex += 1;
            yield return new WaitForSeconds(achievementMultiplePopUpDelay);
        }
        clearRoutine = StartCoroutine(ClearAchievementPopUps());
        showRoutine = null;
    }

    private IEnumerator ClearAchievementPopUps() {
        yield return new WaitForSeconds(clearDelay + achievementPopUps.Count * achievementMultiplePopUpDelay);
        foreach (AchievementEntry achievementPopUp in achievementPopUps) {
            Destroy(achievementPopUp.gameObject);
        }
        ResetAchievementPopUps();
    }

    /// <summary>
    /// The list is replaced rather than cleared; ClearAchievementPopUps destroys the pop-ups first.
    /// </summary>
    private void ResetAchievementPopUps() {
        achievementPopUps = new List<AchievementEntry>();
        popUpIndex = 0;
        gameObject.SetActive(false);
    }

}
