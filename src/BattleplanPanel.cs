/*
 * Shows the scout report as a scrolling list of day entries drawn from a fixed pool, which Awake
 * creates hidden. The array overload of Populate fills the slots in order from 0. The single
 * overload and RemoveOneEntry treat the pool as a ring and step a shared index, so each new day
 * goes to the bottom of the list and each removal hides the slot at the current index. After every
 * change, UpdateUI waits for the layout, sizes the visible panel to the content up to maxHeight,
 * and deactivates the panel again. Hide is ignored while that sizing is pending.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class BattleplanPanel : Panel
{
    [Header("Prefabs")]
    public BattleplanDayEntry battleplanDayEntryPrefab;

    [Header("Battleplan Day Entry Setup")]
    public int numberOfDayEntries;

    /// <summary>
    /// Pool created once in Awake; its length is fixed at numberOfDayEntries.
    /// </summary>
    private BattleplanDayEntry[] battleplanDayEntries;
    /// <summary>
    /// Next ring slot to fill or remove, always kept in 0..numberOfDayEntries-1 by the modulo
    /// steps.
    /// </summary>
    private int index;
    /// <summary>
    /// Count of visible entries, which the subtitle uses to compute the last day covered.
    /// </summary>
    private int activeDayEntries;

    [Header("Nodes")]
    public RectTransform scrollContent;
    public GameObject contentNode;
    public ScrollRect scrollRect;

    [Header("Titles")]
    public TextMeshProUGUI mainTitle;
    public TextMeshProUGUI subTitle;

    [Header("Constrain Panels")]
    public float maxHeight;
    public RectTransform constrainedPanel;
    public RectTransform sourcePanel;

    /// <summary>
    /// Non-null while UpdateUI is pending, which tells Hide not to deactivate the panel before the
    /// sizing is done.
    /// </summary>
    private Coroutine uiUpdateRoutine;

    private void Awake()
    {
        battleplanDayEntries = new BattleplanDayEntry[numberOfDayEntries];
        for (int i = 0; i < numberOfDayEntries; i++)
        {
            battleplanDayEntries[i] = Instantiate(battleplanDayEntryPrefab, contentNode.transform);
            battleplanDayEntries[i].gameObject.SetActive(false);
        }

        scrollRect.onValueChanged.AddListener(Scroll);
    }

    /// <summary>
    /// Hides every pooled entry and rewinds the ring to slot 0 with no visible entries.
    /// </summary>
    public void Reset()
    {
        index = 0;
        activeDayEntries = 0;
        foreach (BattleplanDayEntry entry in battleplanDayEntries)
        {
            entry.gameObject.SetActive(false);
        }
    }

    public void Scroll(Vector2 valueChange)
    {
        // The sound is driven by the absolute vertical scroll speed; the change vector passed in
        // is not used.
        AudioHandler.handler.PlayScrollSound(Mathf.Abs(scrollRect.velocity.y));
    }

    /// <summary>
    /// Writes from slot 0 onward without reading the ring index, and information must not be longer
    /// than the pool or indexing the array fails.
    /// </summary>
    public void Populate(AttackSpecification[] information, int dayNumberStart)
    {
        // The panel is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);

        for (int i = 0; i < information.Length; i++)
        {
            activeDayEntries++;

            battleplanDayEntries[i].gameObject.SetActive(true);
            battleplanDayEntries[i].Populate(information[i], dayNumberStart + i);
            // Moving each entry to last sibling keeps the layout order in day order.
            battleplanDayEntries[i].transform.SetAsLastSibling();
        }

        UpdateSubTitle();

        uiUpdateRoutine = StartCoroutine(UpdateUI());
    }

    public void Populate(AttackSpecification information, int dayNumber)
    {
        gameObject.SetActive(true);

        // A slot hidden by a removal or left empty by a short first fill is shown and counted.
        if (!battleplanDayEntries[index].gameObject.activeSelf)
        {
            activeDayEntries++;
            battleplanDayEntries[index].gameObject.SetActive(true);
        }
        battleplanDayEntries[index].Clear();
        battleplanDayEntries[index].Populate(information, dayNumber);
        battleplanDayEntries[index].transform.SetAsLastSibling();

        // With 3 slots, index 2 wraps back to 0, so the slot written next is the oldest one.
        index = (index + 1) % numberOfDayEntries;

        UpdateSubTitle();

        uiUpdateRoutine = StartCoroutine(UpdateUI());
    }

    public void RemoveOneEntry()
    {
        gameObject.SetActive(true);

        // Hides the slot at the current index, which is the oldest entry when the ring is full.
        battleplanDayEntries[index].gameObject.SetActive(false);

        activeDayEntries--;
        index = (index + 1) % numberOfDayEntries;

        UpdateSubTitle();

        uiUpdateRoutine = StartCoroutine(UpdateUI());
    }

    public override void Show(Vector3 worldPosition)
    {
        // A normalized position of 1 is the top of a vertical ScrollRect, so every opening starts
        // at the first day.
        scrollRect.verticalNormalizedPosition = 1;

        base.Show(worldPosition);
    }

    private void UpdateSubTitle()
    {
        subTitle.text = "Day " + GameController.controller.GetDayNumber();

        if (activeDayEntries > 1)
        {
            // With day 5 and three visible entries this reads "Day 5 - 7 Scout Report"; a single
            // entry shows only "Day 5".
            subTitle.text += " - " + (GameController.controller.GetDayNumber() + activeDayEntries - 1) + " Scout Report";
        }
    }

    public override void Hide()
    {
        if (uiUpdateRoutine == null)
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator UpdateUI()
    {
        // Waiting one frame and then for the end of the next lets the layout compute sourcePanel's
        // size before it is read.
        yield return null;
        yield return new WaitForEndOfFrame();

        constrainedPanel.sizeDelta = new Vector2(sourcePanel.rect.width, Mathf.Min(sourcePanel.rect.height, maxHeight));
        // The panel is only activated to measure its layout, so it is turned off again here.
        gameObject.SetActive(false);

        uiUpdateRoutine = null;
    }
}
