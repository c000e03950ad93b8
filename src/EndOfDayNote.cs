/*
 * Shows the end-of-day summary as a Note: resource changes, an XP bar that can roll over several
 * levels, unlocked buildings, buildings built that day, the last defence's life change and a star
 * rating. Show sets the title, fades the note in and pauses the game through ShowAnimated, and
 * starts ShowNoteAnimated. That single coroutine plays these sections in this order, with waits
 * between them, and only then enables the close button. AddNewBuilding can be called before Show
 * to queue built-building papers, which stay hidden until the coroutine reveals them. Close hides
 * the note, and the base class then calls ClearContent to reset every section.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.Collections.Generic;

public class EndOfDayNote : Note
{
    [Header("Prefabs")]
    public PaperWithImageAndAnimation buildingBuiltPrefab;
    [Header("Title Information Variables")]
    public TextMeshProUGUI titleText;
    [Header("Resource Change Information Variables")]
    public PaperWithImage[] resourcePapers;
    [Header("Level Variables")]
    public float levelBarAnimationSpeed;
    public AnimationCurve animationSpeedMultiplier;
    public TextMeshProUGUI currentLevelText;

    public Image xpBar;
    public GridLayoutGroup unlockedBuildingsPanel;
    public PaperWithImageAndAnimation[] unlockedBuildingsElements;

    public float levelUpAnimationWaitTime;
    public Animator levelUpAnimation;
    public Vector3 levelUpScale;

    [Header("New Buildings Information Variables")]
    public int maxNumberOfVisibleNewBuildings;
    public PaperWithImage overflowObject;
    public CanvasGroup overflowCanvasGroup;

    public GameObject newBuildingNode;
    public GameObject newBuildingContentNode;

    /// <summary>
    /// Counts every AddNewBuilding call since the last reset, including the calls that only raise
    /// the overflow counter.
    /// </summary>
    int builtBuildingsCount;

    [Header("Rating Information Variables")]
    public Image[] successRateImageBackgrounds;
    public Animator[] successRateImages;

    [Header("Animation Variables")]
    public float starWaitTime;
    public float seperationTime;

    [Header("Text Animation Variables")]
    public float textShowDeltaDuration;
    public int textShowMaxSteps;
    public Vector3 textScaleMax;

    /// <summary>
    /// Holds the visible built-building papers. ShowNoteAnimated reveals them one by one near its
    /// end.
    /// </summary>
    List<PaperWithImageAndAnimation> newBuildingPapers;

    /// <summary>
    /// The star animators are reset to hidden and zero scale before the base Awake caches the
    /// canvas group.
    /// </summary>
    protected override void Awake()
    {
        ResetSuccessRate();
        base.Awake();
        newBuildingPapers = new List<PaperWithImageAndAnimation>();
    }

    /// <summary>
    /// The close button stays disabled until the rating step of ShowNoteAnimated has finished.
    /// </summary>
    private void Start()
    {
        closeButton.onClick.AddListener(Close);
        closeButton.interactable = false;
    }

    public void Show(int dayNumber, int successRate, int[] resourceDiff, int previousLevel, int newLevel, float previousLevelProgress, float newLevelProgress, List<Building> unlockedBuildings, bool lastDefenceDestroyed, float lastDefenceOldLife, float lastDefenceCurrentLife = 0f, float lastDefenceMaxLife = 0f)
    {
        MenuController.controller.ShowResourceBar(false);
        GameController.controller.selectionEnabled = false; //Show about defence not selectable
        titleText.text = "Day " + dayNumber + " Survived!";

        // The diff text starts neutral; it only turns positive or negative during the last defence
        // step.
        lastDefenceLifeDiff.color = PrefabController.controller.neutralValueColor;

        ShowAnimated(lastDefenceDestroyed, lastDefenceCurrentLife, lastDefenceMaxLife, lastDefenceOldLife, false, true);
        // ShowNoteAnimated runs immediately up to its first wait, then resumes after 1.2 ×
        // showDelay, shortly after ShowAnimated's fade-in has begun.
        StartCoroutine(ShowNoteAnimated(resourceDiff, previousLevel, newLevel, previousLevelProgress, newLevelProgress, unlockedBuildings, lastDefenceDestroyed, lastDefenceCurrentLife, lastDefenceMaxLife, lastDefenceOldLife, successRate));

        // This runs after the coroutine's first yield, so the resource texts read 0 while the note
        // fades in and before they count up.
        ResetResourceDiff();
    }

    public void AddNewBuilding(Sprite sprite, Sprite levelSprite)
    {
        // The count is raised before the check, so the first call counts as 1 and call number max
        // + 1 is the first to overflow.
        builtBuildingsCount++;
        
        if (builtBuildingsCount <= maxNumberOfVisibleNewBuildings)
        {
            newBuildingNode.SetActive(true);

            PaperWithImageAndAnimation newBuilding = Instantiate<PaperWithImageAndAnimation>(buildingBuiltPrefab, newBuildingContentNode.transform);
            newBuildingPapers.Add(newBuilding);
            newBuilding.SetImage(sprite);
            newBuilding.SetThirdImage(levelSprite);
        }
        else
        {
            //Already overflowing
            if (builtBuildingsCount == maxNumberOfVisibleNewBuildings + 1)
            {
                //Show overflow object
                //Destroy latest one
                //We move backwards, as the last num will become the overflow
                int lastIndex = newBuildingPapers.Count - 1;
                // On the first overflow, the last visible paper is removed so the overflow counter
                // can take its place. With a maximum of 3, the fourth call leaves 2 papers and
                // shows "+2" (4 - 3 + 1); the fifth call shows "+3".
                PaperWithImage lastBuilding = newBuildingPapers[lastIndex];
                newBuildingPapers.RemoveAt(lastIndex);
                Destroy(lastBuilding.gameObject);

                //Shown it, increment by one as we wont show the last building 
                overflowObject.gameObject.SetActive(true);
                overflowObject.SetText("+" + (builtBuildingsCount - maxNumberOfVisibleNewBuildings + 1));
            }
            else
            {
                overflowObject.SetText("+" + (builtBuildingsCount - maxNumberOfVisibleNewBuildings + 1));
            }
        }
    }

    protected override void ClearContent()
    {
        ResetUnlockedBuildings();
        ResetSuccessRate();
        ResetNewBuildings();
    }

    private void ResetResourceDiff()
    {
        for(int i = 0; i < resourcePapers.Length; i++)
        {
            resourcePapers[i].SetTextAsDiff(0);
        }
    }

    private void ResetSuccessRate()
    {
        for (int i = 0; i < successRateImages.Length; i++)
        {
            successRateImages[i].SetBool("Show", false);
            successRateImages[i].transform.localScale = new Vector3(0f, 0f, 0f);
        }
    }

    private void ResetNewBuildings()
    {
        // The overflow object is kept and reused. Its canvas alpha starts at 0, and
        // ShowNoteAnimated fades it in.
        builtBuildingsCount = 0;
        overflowCanvasGroup.alpha = 0f;
        overflowObject.gameObject.SetActive(false);

        for(int i = 0; i < newBuildingContentNode.transform.childCount; i++)
        {
            // The overflow object is skipped so that it is not destroyed along with the papers.
            if(newBuildingContentNode.transform.GetChild(i).gameObject != overflowObject.gameObject)
            {
                Destroy(newBuildingContentNode.transform.GetChild(i).gameObject);
            }
        }

        newBuildingNode.SetActive(false);
        // A new list drops the references to the papers destroyed above.
        newBuildingPapers = new List<PaperWithImageAndAnimation>();
    }

    private void ResetUnlockedBuildings()
    {
        foreach (PaperWithImageAndAnimation p in unlockedBuildingsElements)
        {
            // Only active elements are hidden; these are the ones switched on during
            // ShowNoteAnimated's set-up.
            if (p.gameObject.activeSelf)
            {
                //It is shown!
                p.Hide();
                p.gameObject.SetActive(false);
            }
        }
    }

    private void Close()
    {
        // The button is disabled first. Hide then fades the note out and calls ClearContent at the
        // end.
        closeButton.interactable = false;
        MenuController.controller.ShowResourceBar(true);
        GameController.controller.HideDailySummaryNote();
        Hide();
    }

    /// <summary>
    /// Plays the summary in a fixed order: resources, level bar, unlocked buildings, built
    /// buildings, last defence, rating. Only after all of these does it enable the close button.
    /// </summary>
    private System.Collections.IEnumerator ShowNoteAnimated(int[] resourceDiff, int previousLevel, int newLevel, float previousLevelProgress, float newLevelProgress, List<Building> unlockedBuildings, bool lastDefenceDestroyed, float lastDefenceCurrentLife, float lastDefenceMaxLife, float lastDefenceOldLife, int successRate)
    {
        //INIT
        xpBar.fillAmount = previousLevelProgress;
        currentLevelText.text = previousLevel.ToString();
        // The unlocked-buildings grid starts with zero cell height and is grown in a later step.
        unlockedBuildingsPanel.cellSize = new Vector2(unlockedBuildingsPanel.cellSize.x, 0f);

        if (unlockedBuildings != null)
        {
            // Only as many elements as both the list and the UI array can hold are used; any extra
            // unlocked buildings are not shown.
            int length = Mathf.Min(unlockedBuildings.Count, unlockedBuildingsElements.Length);
            for (int i = 0; i < length; i++)
            {
                unlockedBuildingsElements[i].gameObject.SetActive(true);
            }
        }

        if (lastDefenceDestroyed)
        {
            lastDefenceLifePanel.SetActive(false);
        }
        else
        {
            lastDefenceLifePanel.SetActive(true);
            // The bar and text start at the old life with a zero diff. The diff label is shown
            // only when the life actually changed.
            UpdateLastDefenceVisuals(lastDefenceOldLife, lastDefenceMaxLife, 0f, false);
            lastDefenceLifeDiff.gameObject.SetActive(lastDefenceCurrentLife != lastDefenceOldLife);
        }
        
        // Waits past the note's own show delay, so the counting starts after the fade has begun.
        yield return new WaitForSeconds(1.2f * showDelay);

        GameController.controller.gameControls.ResetCameraMomentum();

        //Resource Diff show
        for (int i = 0; i < resourcePapers.Length; i++)
        {
            //INIT
            int numberOfIncrements = Mathf.Min(Mathf.Abs(resourceDiff[i]), textShowMaxSteps);
            // Each resource counts up in at most textShowMaxSteps steps. With a diff of 25 and 10
            // steps, j = 1..10 shows 2, 5, 7 … 25, because the cast truncates. A diff of -7 takes
            // 7 steps, showing -1 through -7.
            int sign = resourceDiff[i] > 0 ? 1 : -1;

            if (numberOfIncrements > 0)
            {
                for (int j = 1; j <= numberOfIncrements; j++)
                {
                    float progress = (float)j / numberOfIncrements;
                    int value = (int)Mathf.Lerp(0f, resourceDiff[i], progress);
                    resourcePapers[i].SetTextAsDiff(value);
                    resourcePapers[i].SetTextScale(Vector3.Lerp(Vector3.one, textScaleMax, progress));

                    // The step index and the sign pick the counter sound.
                    AudioHandler.handler.PlayNumberCounterSound(j - 1, sign);

                    yield return new WaitForSeconds(textShowDeltaDuration);
                }
                // Growing the text toward textScaleMax is only for the count; the scale is set
                // back to one once the count is done.
                resourcePapers[i].SetTextScale(Vector3.one);
            }
            else
            {
                // A zero diff takes this branch instead of counting: it plays one counter sound
                // and pulses the text up to 1.1 × textScaleMax over 2 × textShowDeltaDuration.
                AudioHandler.handler.PlayNumberCounterSound(0, sign);
                for(float progress = 0f; progress < 1f; progress += Time.deltaTime / (2f * textShowDeltaDuration))
                {
                    resourcePapers[i].SetTextScale(Vector3.Lerp(Vector3.one, 1.1f * textScaleMax, progress));
                    yield return null;
                }
                resourcePapers[i].SetTextScale(Vector3.one);
            }

            yield return new WaitForSeconds(seperationTime); //Shorter wait time between scoreEntrys
        }

        //Level Diff show
        int currentLevel = previousLevel;
        float currentProgress = previousLevelProgress;
        // Progress is measured in whole levels: going from level 3 at 0.8 to level 5 at 0.2 gives
        // endProgress 5 - 3 + 0.2 = 2.2, so the travel is 2.2 - 0.8 = 1.4.
        float endProgress = newLevel - previousLevel + newLevelProgress;
        // initialProgressDiff is the total distance the bar travels, and progressDiff is what
        // remains; the loop runs until progressDiff reaches zero.
        float initialProgressDiff = endProgress - currentProgress;
        float progressDiff = initialProgressDiff;

        AudioHandler.handler.PlayLevelBarSound(true, false, 0f);

        while (progressDiff > 0f)
        {
            float animationMultiplier = animationSpeedMultiplier.Evaluate(1f - progressDiff / initialProgressDiff);
            // Each frame advances by a fraction of the total travel, so the fill time depends on
            // levelBarAnimationSpeed and the curve, not on how many levels are gained. The curve
            // is sampled by the fraction already travelled, from 0 to 1. With a flat curve of 1
            // and a speed of 0.5, the fill takes about 2 seconds whatever the distance.
            float progress = animationMultiplier * levelBarAnimationSpeed * Time.deltaTime * initialProgressDiff;
            currentProgress += progress;
            progressDiff -= progress;

            AudioHandler.handler.PlayLevelBarSound(false, false, currentProgress);

            // When progress passes 1, the bar fills, progress wraps into the next level, and the
            // level-up trigger, sounds and a note zoom play. The coroutine then waits
            // levelUpAnimationWaitTime before showing the new level number.
            if (currentProgress > 1f)
            {
                xpBar.fillAmount = 1f;
                currentProgress %= 1f;
                currentLevel++;
                levelUpAnimation.SetTrigger("Show");
                StartCoroutine(ScaleNote(CameraShaker.controller.InstantiateZoom()));

                AudioHandler.handler.PlayLevelBarSound(false, true, currentProgress);
                AudioHandler.handler.PlayLevelUpPlayerSound();

                yield return new WaitForSeconds(levelUpAnimationWaitTime);

                currentLevelText.text = currentLevel.ToString();

                AudioHandler.handler.PlayLevelBarSound(true, false, 0f);

                //In case the currentLevel is larger than the length of the array (it is by definition one too large)
                if (currentLevel > GameController.controller.xpPerLevel.Length)
                {
                    // Once currentLevel exceeds the number of xpPerLevel entries, setting progress
                    // to 2 and breaking stops any further level-ups. The fill is then set to
                    // newLevelProgress after the loop.
                    currentProgress = 2f;

                    break;
                }
            }

            // The modulo keeps the fill between 0 and 1 after a wrap.
            xpBar.fillAmount = (currentProgress % 1f);

            yield return null;
        }

        AudioHandler.handler.PlayLevelBarSound(false, true, 0f);

        // The final fill is always set to the exact target, which covers any overshoot from the
        // last frame's step.
        xpBar.fillAmount = newLevelProgress;

        //New Buildings
        if (unlockedBuildings != null)
        {
            //Size Animation
            for (float progress = 0f; progress < 1f; progress += Time.deltaTime / (2f * seperationTime))
            {
                // The grid cell height grows from 0 to the cell width over 2 × seperationTime,
                // leaving square cells.
                unlockedBuildingsPanel.cellSize = new Vector2(unlockedBuildingsPanel.cellSize.x, Mathf.Lerp(0f, unlockedBuildingsPanel.cellSize.x, progress));
                yield return null;
            }
            unlockedBuildingsPanel.cellSize = new Vector2(unlockedBuildingsPanel.cellSize.x, unlockedBuildingsPanel.cellSize.x);

            //Show All buildings
            int unlockedBuildingsCount = Mathf.Min(unlockedBuildings.Count, unlockedBuildingsElements.Length);
            for (int i = 0; i < unlockedBuildingsCount; i++)
            {
                unlockedBuildingsElements[i].SetImage(unlockedBuildings[i].buildingCircleImageBlack);
                unlockedBuildingsElements[i].SetAdditionalImage(unlockedBuildings[i].buildingCircleImage);
                unlockedBuildingsElements[i].Show();

                AudioHandler.handler.PlayNewBuildingClip(true);

                // Each unlocked building waits 3 × seperationTime before the next one appears.
                yield return new WaitForSeconds(3f * seperationTime);
            }
        }
        else
        {
            yield return new WaitForSeconds(seperationTime); //Use this variable to space out buildings
        }

        //New Buildings Built
        overflowObject.transform.SetAsLastSibling();
        foreach (PaperWithImageAndAnimation p in newBuildingPapers)
        {
            p.Show();

            AudioHandler.handler.PlayNewBuildingClip(false);

            yield return new WaitForSeconds(seperationTime);
        }

        // The overflow counter only fades in when more buildings were built than could be shown.
        if(builtBuildingsCount > maxNumberOfVisibleNewBuildings)
        {
            for (float progress = 0f; progress < 1f; progress += Time.deltaTime / (seperationTime))
            {
                overflowCanvasGroup.alpha = progress;
                yield return null;
            }
            overflowCanvasGroup.alpha = 1f;
        }

        //Last Defence Change
        if (!lastDefenceDestroyed)
        {
            //INIT
            float totalDiff = lastDefenceCurrentLife - lastDefenceOldLife;
            // The diff is rounded to choose the colour. A change smaller than 0.5 either way
            // counts as neutral and skips the animation.
            int sign = totalDiff > 0f ? 1 : -1;
            int totalDiffAsInt = Mathf.RoundToInt(totalDiff);
            if(totalDiffAsInt == 0)
            {
                lastDefenceLifeDiff.color = PrefabController.controller.neutralValueColor;
            }
            else
            {
                bool positiveDiff = totalDiffAsInt > 0;
                lastDefenceLifeDiff.color = positiveDiff ? PrefabController.controller.positiveValueColor : PrefabController.controller.negativeValueColor;
                // Text updates are capped at 10, and counterDeltaTime spreads them across
                // animationDuration. For example, a change of -35 over 2 s updates the text every
                // 0.2 s, while the fill image updates every frame.
                int numberOfIncrements = Mathf.Min(Mathf.Abs(totalDiffAsInt), 10);
                int numberOfIncrementsDone = 0;

                float counterDeltaTime = animationDuration / numberOfIncrements;
                float incrementalTime = 0f;

                for (float progress = 0f; progress < 1f; progress += Time.deltaTime / animationDuration)
                {
                    float diff = progress * totalDiff;
                    float currentLastDefenceLife = lastDefenceOldLife + diff;

                    UpdateLastDefenceImageFill(currentLastDefenceLife, lastDefenceMaxLife);

                    if(incrementalTime > counterDeltaTime)
                    {
                        AudioHandler.handler.PlayNumberCounterSound(numberOfIncrementsDone, sign);

                        UpdateLastDefenceText(currentLastDefenceLife, lastDefenceMaxLife, diff, positiveDiff);

                        incrementalTime -= counterDeltaTime;
                        numberOfIncrementsDone++;
                    }
                    incrementalTime += Time.deltaTime;

                    yield return null;
                }

                // This final call writes the exact end values, because the loop stops before
                // progress reaches 1.
                UpdateLastDefenceVisuals(lastDefenceCurrentLife, lastDefenceMaxLife, totalDiff, positiveDiff);
                yield return new WaitForSeconds(seperationTime);
            }
        }

        //Rating
        for (int i = 0; i <= successRate; i++)
        {
            // Stars 0 through successRate are shown, so a rate of 2 shows three stars; successRate
            // has to stay below the number of stars.
            yield return new WaitForSeconds(starWaitTime);
            successRateImages[i].SetBool("Show", true);

            AudioHandler.handler.PlayStarSound(i);
        }

        // The jingle plays only when every star is shown.
        if (successRateImages.Length - 1 == successRate)
        {
            AudioHandler.handler.PlayGoldStarJingle();
        }

        closeButton.interactable = true;
    }

    /// <summary>
    /// Pulses the note's scale up to 1 + scaleConstant and back down, using CameraShaker's zoom and
    /// rewind durations. For example, 0.1 scales up to 1.1.
    /// </summary>
    private System.Collections.IEnumerator ScaleNote(float scaleConstant)
    {
        Vector3 scale = scaleConstant * Vector3.one + Vector3.one;
        //Up
        for(float progress = 0f; progress < 1f; progress += Time.deltaTime/ CameraShaker.controller.zoomDuration)
        {
            transform.localScale = Vector3.Lerp(Vector3.one, scale, progress);
            yield return null;
        }

        //Down
        for (float progress = 0f; progress < 1f; progress += Time.deltaTime / CameraShaker.controller.zoomRewindDuration)
        {
            transform.localScale = Vector3.Lerp(scale, Vector3.one, progress);
            yield return null;
        }

        // Restores the exact original scale, because both loops stop just short of 1.
        transform.localScale = Vector3.one;
    }
}
