/*
 * Builds one day's row of a battle plan from an AttackSpecification. It creates a BattleplanEntry
 * for each monster group, and after any group whose effect is a SubSpawner with a loadout for that
 * day, it adds a BattleplanSubSpawnEntry. Populate calls Clear first, so the same row can be
 * refilled in place; the objects it creates are kept in entries and subSpawnEntries so the next
 * Clear can destroy them. Every frame, Update resizes and recentres the timeline bar so it spans
 * startNode to endNode.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class BattleplanDayEntry : MonoBehaviour
{
    [Header("Prefabs")]
    public BattleplanEntry battleplanEntry;
    public BattleplanSubSpawnEntry battleplanSubSpawnEntry;

    [Header("General Variables")]
    public GameObject dayContent;
    public GameObject hiddenImage;

    [Header("Text Variables")]
    public TextMeshProUGUI dayTitle;

    [Header("Timeline Variables")]
    public RectTransform startNode;
    public RectTransform endNode;
    public RectTransform timeLine;
    
    [Header("Nodes")]
    public GameObject contentNode;

    /// <summary>
    /// Holds one slot per monster group of the last populated day. The slots stay null when that
    /// day is hidden.
    /// </summary>
    GameObject[] entries;
    List<GameObject> subSpawnEntries;

    private void Update()
    {
        // The bar's length is the distance between the two node anchors, and its y is the midpoint
        // of their y values. For example, start y 0 and end y -300 give height 300 at y -150; x is
        // left unchanged.
        float height = Vector3.Distance(endNode.anchoredPosition, startNode.anchoredPosition);
        timeLine.sizeDelta = new Vector2(timeLine.rect.width, height);
        timeLine.anchoredPosition = new Vector2(timeLine.anchoredPosition.x, 0.5f * (endNode.anchoredPosition.y + startNode.anchoredPosition.y));
    }

    public void Populate(AttackSpecification information, int dayNumber)
    {
        Clear();

        // The array is sized before the hidden check, so a hidden day still gets an array whose
        // slots are all null.
        entries = new GameObject[information.monsters.Length];
        subSpawnEntries = new List<GameObject>();

        dayTitle.text = "Day " + dayNumber;

        if (information.hideInBattleplan)
        {
            hiddenImage.SetActive(true);
            dayContent.SetActive(false);
        }
        else
        {
            hiddenImage.SetActive(false);
            dayContent.SetActive(true);
            for (int i = 0; i < information.monsters.Length; i++)
            {
                // monsterType is used as an index into the controller's monster list.
                Monster m = PrefabController.controller.monsters[information.monsters[i].monsterType];
                BattleplanEntry entry = Instantiate<BattleplanEntry>(battleplanEntry, contentNode.transform);
                entry.SetInformation(information.monsters[i].quantity, m, information.monsters[i].waitTime);
                entry.transform.localScale = new Vector3(1f, 1f, 1f);
                entries[i] = entry.gameObject;

                if (m.monsterEffect is SubSpawner)
                {
                    SubSpawner subSpawner = m.monsterEffect as SubSpawner;

                    // The loadout depends on the day number; a null result means no sub-spawn row
                    // is added for this group.
                    SubSpawnerLoadOut loadOut = subSpawner.GetSubSpawnLoadOut(dayNumber);

                    if (loadOut != null)
                    {
                        // This is instantiated right after its monster entry, under the same
                        // parent, so the sub-spawn row follows that monster in contentNode's child
                        // order.
                        BattleplanSubSpawnEntry subSpawnEntry = Instantiate<BattleplanSubSpawnEntry>(battleplanSubSpawnEntry, contentNode.transform);
                        subSpawnEntry.PopulateWithSubSpawner(loadOut);
                        subSpawnEntries.Add(subSpawnEntry.gameObject);
                    }
                }
            }
        }
    }

    public void Clear()
    {
        if (entries != null)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                Destroy(entries[i]);
            }
        }

        if(subSpawnEntries != null)
        {
            for (int i = 0; i < subSpawnEntries.Count; i++)
            {
                Destroy(subSpawnEntries[i]);
            }
        }
    }
}
