/*
 * One tower icon in the shop, showing the building's coloured circle once the current level meets
 * its requirement and the black version otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerShopEntry : MonoBehaviour {

    public Building building;

    private Image imageComponent;

    private void Awake()
    {
        imageComponent = GetComponent<Image>();
    }

    public void CheckLevelRequirement()
    {
        if (GameController.controller.GetCurrentLevel() >= building.GetInitialLevelRequirement())
        {
            imageComponent.sprite = building.buildingCircleImage;
        }
        else
        {
            imageComponent.sprite = building.buildingCircleImageBlack;
        }    
    }
}
