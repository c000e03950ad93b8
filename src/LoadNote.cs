/*
 * Shows the note at load time: the day, time of day, difficulty, resources, the monsters still
 * waiting to spawn and the monsters already spawned. Show fills the fixed fields and the
 * waiting-monster icons and pauses the game. AddSpawnedMonsterInformation adds one spawned-monster
 * icon per call, switching to a "+N" counter once the limit is passed. Close hides the note and
 * resumes the game, and the base fade-out calls ClearContent to destroy the icons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadNote : Note
{
    //Day Information
    [Header("Day Information Variables")]
    public TextMeshProUGUI dayNumberText;
    public Image timeOfDayImage;
    public Image difficultyImage;

    //Resources
    [Header("Resource Information Variables")]
    public TextMeshProUGUI[] resourceTexts;

    //Preparation Text
    [Header("Monsters Not Yet Spawned Information Variables")]
    public GameObject portalMonsterNode;
    public GameObject portalMonsterContentNode;

    [Header("Monsters Spawned Information Variables")]
    public GameObject monsterNode;
    public GameObject monsterContentNode;
    public int maxNumberOfShownSpawnedMonsters;
    public PaperWithImage listOverloadInfo;

    /// <summary>
    /// Counts the spawned monsters folded into the "+N" label since the last ClearContent.
    /// </summary>
    int notShownSpawnedMonsterCount;

    private void Start()
    {
        closeButton.onClick.AddListener(Close);
    }

    public void Show(int dayNumber, TimeOfDay time, Difficulty difficulty, int[] resourceQuantity, int[] resourceMax, AttackSpecification monsterWave, bool destroyed, float lastDefenceLife = 0f, float lastDefenceMaxLife = 0f)
    {
        // The close button becomes usable as soon as the fade-in ends.
        Show(destroyed, lastDefenceLife, lastDefenceMaxLife, true);
        GameController.controller.Pause(true);
        dayNumberText.text = dayNumber.ToString();
        timeOfDayImage.sprite = time.ToSprite();
        difficultyImage.sprite = difficulty.ToSprite();

        //Set resources Text
        for(int i = 0; i < resourceTexts.Length-1; i++)
        {
            // Every resource text except the last shows its quantity.
            resourceTexts[i].text = resourceQuantity[i].ToString();
        }
        // The last text instead shows max minus quantity for the last index; for example, max 20
        // and quantity 14 give "6".
        resourceTexts[resourceTexts.Length - 1].text = (resourceMax[resourceTexts.Length - 1] - resourceQuantity[resourceTexts.Length - 1]).ToString();

        //Set monster Text
        bool monstersExist = false;
        // The list is only filled while activeIndex is within the wave. Each group with units left
        // gets an icon showing that count; for example, quantity 5 with 2 spawned shows 3.
        if (monsterWave.activeIndex < monsterWave.monsters.Length)
        {
            for (int i = 0; i < monsterWave.monsters.Length; i++)
            {
                int monsterLeft = monsterWave.monsters[i].quantity - monsterWave.monsters[i].spawnedCount;
                if (monsterLeft > 0)
                {
                    monstersExist = true;
                    PaperWithImage monsterIcon = Instantiate<PaperWithImage>(PrefabController.controller.paperWithImageAndText, portalMonsterContentNode.transform);
                    monsterIcon.SetImageAndText(PrefabController.controller.monsters[monsterWave.monsters[i].monsterType].monsterCircleIcon, monsterLeft);
                }
            }
        }

        portalMonsterNode.SetActive(monstersExist);
        // Moves listOverloadInfo to the end of its parent's children as they stand when the note
        // is shown.
        listOverloadInfo.transform.SetAsLastSibling();
    }

    public void AddSpawnedMonsterInformation(int monsterNumber)
    {
        // childCount counts every child of the node, including listOverloadInfo when it sits
        // there. Past the limit, only the counter text changes.
        if(monsterContentNode.transform.childCount <= maxNumberOfShownSpawnedMonsters)
        {
            monsterNode.SetActive(true);
            PaperWithImage monsterIcon = Instantiate<PaperWithImage>(PrefabController.controller.paperWithImage, monsterContentNode.transform);
            monsterIcon.SetImage(PrefabController.controller.monsters[monsterNumber].monsterCircleIcon);
        }
        else
        {
            listOverloadInfo.gameObject.SetActive(true);
            notShownSpawnedMonsterCount++;
            listOverloadInfo.SetText("+" + notShownSpawnedMonsterCount);
        }
    }

    protected override void ClearContent()
    {
        //Clear PortalMonsters
        for (int i = 0; i < portalMonsterContentNode.transform.childCount; i++)
        {
            Destroy(portalMonsterContentNode.transform.GetChild(i).gameObject);
        }

        //Clear Monsters
        for (int i = 0; i < monsterContentNode.transform.childCount; i++)
        {
            // listOverloadInfo is skipped so that it is not destroyed with the icons.
            if(monsterContentNode.transform.GetChild(i).gameObject != listOverloadInfo.gameObject)
            {
                Destroy(monsterContentNode.transform.GetChild(i).gameObject);
            }
        }

        monsterNode.SetActive(false);
        listOverloadInfo.gameObject.SetActive(false);
        // Resetting the counter means the next showing starts again at "+1".
        notShownSpawnedMonsterCount = 0;
    }

    void Close()
    {
        Hide();
        GameController.controller.ResumeGame();
    }
}
