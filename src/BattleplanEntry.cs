/*
 * Fills one battle plan row for a monster group: the count, name, icon, an optional wait time,
 * difficulty-scaled life, armor and shield, speed, a flying flag, spawn time and effect. It reads
 * the monster's own data plus GameController's current difficulty multiplier.
 * BattleplanDayEntry.Populate calls it right after instantiating the row.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleplanEntry : MonoBehaviour
{
    [Header("Interface Components")]
    public GameObject waitTimeNode;
    public TextMeshProUGUI waitTimeText;
    public TextMeshProUGUI quantityText;
    public TextMeshProUGUI monsterName;
    public Image monsterImage;

    public TextImagePair LifePanel;
    public TextImagePair armorPanel;
    public TextImagePair shieldPanel;
    public TextImagePair speedPanel;

    public GameObject flyingIcon;
    public TextImagePair spawnTimePanel;

    public TextImagePair effectPanel;

    
    public void SetInformation(int quantity, Monster monster, float waitTime)
    {
        // Only a positive wait time turns the node on; this method never turns it off.
        if(waitTime > 0f)
        {
            waitTimeNode.SetActive(true);
            waitTimeText.text = waitTime + "s";
        }

        quantityText.text = quantity + " x";

        monsterName.text = monster.title;

        monsterImage.sprite = monster.monsterCircleIconBorderless;

        // The difficulty multiplier is applied to the value returned by Copy() rather than to
        // maxResources itself, and then rounded.
        MonsterResourceAmount adjustedMonsterLife = monster.resourceHandler.maxResources.Copy();
        adjustedMonsterLife.AlterBasedOnMultiplierAndRound(GameController.controller.GetCurrentDifficultyMultiplier());
        LifePanel.SetText(adjustedMonsterLife.life);
        // The armor and shield panels are hidden when their value is zero, but their text is still
        // written either way.
        bool hasArmor = adjustedMonsterLife.armor > 0f;
        armorPanel.gameObject.SetActive(hasArmor);
        armorPanel.SetText(adjustedMonsterLife.armor);
        bool hasShield = adjustedMonsterLife.shield > 0f;
        shieldPanel.gameObject.SetActive(hasShield);
        shieldPanel.SetText(adjustedMonsterLife.shield);
        speedPanel.SetText(monster.walker.speed + "mps");
        flyingIcon.SetActive(monster.specifications.flying);
        spawnTimePanel.SetText(monster.spawnTime + "s");

        // A monster without an effect hides the effect panel; otherwise the panel shows the
        // effect's power and sprite.
        if(monster.monsterEffect != null)
        {
            effectPanel.Show(true);
            effectPanel.SetTextAndImage(monster.monsterEffect.effectPower, monster.monsterEffect.ToSprite());
        }
        else
        {
            effectPanel.Show(false);
        }
    }
}
