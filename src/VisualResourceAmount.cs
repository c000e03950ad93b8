/*
 * Fills one resource label with an icon taken from the resource type and a number. The number is
 * written plain, as a signed gain or loss with a matching colour, or as an XP gain.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VisualResourceAmount : MonoBehaviour {
    
    public TextMeshProUGUI amountText;
    public Image resourceImage;
    public Scaler scaler;


    /// <summary>
    /// Only the text is changed; the icon is left as it is.
    /// </summary>
    public void SetAsXPAmount(int amount)
    {
        amountText.text = "+" + amount.ToString();
    }

    public void SetResourceAmount(ResourceAmount resourceAmount)
    {
        SetResourceType(resourceAmount.resourceType);
        SetAmount(resourceAmount.amount);
    }

    public void SetResourceAmountAsDiff(ResourceAmount resourceAmount, bool add)
    {
        SetResourceType(resourceAmount.resourceType);

        if(add)
        {
            // Gains use the neutral colour and losses the negative colour from PrefabController;
            // for example, an amount of 5 is shown as +5 or -5.
            amountText.text = "+" + resourceAmount.amount.ToString();
            amountText.color = PrefabController.controller.neutralValueColor;
        }
        else
        {
            amountText.text = "-" + resourceAmount.amount.ToString();
            amountText.color = PrefabController.controller.negativeValueColor;
        } 
    }

    public void SetResourceAmount(Resource resourceType, int amount)
    {
        SetResourceType(resourceType);
        SetAmount(amount);
    }

    public void SetResourceType(Resource resourceType)
    {
        resourceImage.sprite = resourceType.ToSprite();
    }

    public void SetAmount(int amount)
    {
        amountText.text = amount.ToString();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Shown with the Scaler's scale animation.
        scaler.Scale(false);
    }
}
