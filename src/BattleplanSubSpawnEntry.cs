/*
 * Shows one icon per individual monster in a sub-spawner's loadout by expanding each monster
 * group's quantity into that many icon slots, then hides the remaining slots. For example, groups
 * of 3 of one type and 1 of another fill slots 0 to 3. The total quantity must not exceed
 * monsterImages.Length.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class BattleplanSubSpawnEntry : MonoBehaviour
{
    public Image[] monsterImages;

    public void PopulateWithSubSpawner(SubSpawnerLoadOut subSpawnerLoadOut)
    {
        int monsterImagesIndex = 0;
        for (int i = 0; i < subSpawnerLoadOut.monsters.Length; i++)
        {
            int monsterIndex = subSpawnerLoadOut.monsters[i].monsterType;
            for (int j = 0; j < subSpawnerLoadOut.monsters[i].quantity; j++)
            {
                monsterImages[monsterImagesIndex].gameObject.SetActive(true);
                // The monster type is used as an index into the prefab controller's monster list
                // to pick the circle icon.
                monsterImages[monsterImagesIndex].sprite = PrefabController.controller.monsters[monsterIndex].monsterCircleIcon;
                monsterImagesIndex++;
            }
        }

        for (int i = monsterImagesIndex; i < monsterImages.Length; i++)
        {
            monsterImages[i].gameObject.SetActive(false);
        }
    }
}
