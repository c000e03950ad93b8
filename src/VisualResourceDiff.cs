/*
 * Shows a floating popup of resource changes and XP at a world position, using a fixed pool of
 * resource labels and one XP label. The SetVisualDiff overloads activate the popup, fill labels
 * from the first one and hide the rest. Show then places the popup and starts its despawn and move
 * animations, but only if the popup object is already active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VisualResourceDiff : MonoBehaviour {

    public VisualResourceAmount xpAmount;
    public VisualResourceAmount[] visualResourceAmounts;
    public Despawner despawner;
    public CanvasElementMover mover;
    public RectTransform rectTransform;
    private void Start()
    {
        CanvasController.controller.AddChildToCanvasWorldCenter(gameObject, Vector3.zero, false);
        gameObject.SetActive(false);
    }

    public void SetVisualDiff(ResourceAmount[] diff, bool add)
    {
        // A popup still animating has its mover and despawner stopped, so that Show can restart
        // them.
        CheckIfAlreadyActive();
        gameObject.SetActive(true);
        // The XP label is hidden here, so SetXPGain must come after this call for XP to appear.
        xpAmount.gameObject.SetActive(false);

        // diff must not have more entries than visualResourceAmounts.
        for (int i = 0; i < diff.Length; i++)
        {
            visualResourceAmounts[i].Show();
           
                visualResourceAmounts[i].SetResourceAmountAsDiff(diff[i], add);
            
        }

        for (int i = diff.Length; i < visualResourceAmounts.Length; i++)
        {
            visualResourceAmounts[i].gameObject.SetActive(false);
        }
    }


    public void SetVisualDiff(ResourceAmount diff, bool add)
    {
        // A zero change shows nothing and leaves the popup as it was.
        if (diff.amount != 0)
        {
            CheckIfAlreadyActive();
            gameObject.SetActive(true);
            xpAmount.gameObject.SetActive(false);

            visualResourceAmounts[0].Show();
            visualResourceAmounts[0].SetResourceAmountAsDiff(diff, add);


            for (int i = 1; i < visualResourceAmounts.Length; i++)
            {
                visualResourceAmounts[i].gameObject.SetActive(false);
            }
        }       
    }

    public void SetVisualDiff(ResourceAmount loss, ResourceAmount gain)
    {
        CheckIfAlreadyActive();
        gameObject.SetActive(true);
        xpAmount.gameObject.SetActive(false);

        visualResourceAmounts[0].Show();
        visualResourceAmounts[0].SetResourceAmountAsDiff(loss, false);

        // The loss goes in the first label and the gain in the second, so at least two labels are
        // needed.
        visualResourceAmounts[1].Show();
        visualResourceAmounts[1].SetResourceAmountAsDiff(gain, true);

        for (int i = 2; i < visualResourceAmounts.Length; i++)
        {
            visualResourceAmounts[i].gameObject.SetActive(false);
        }
    }

    public void SetXPGain(int amount)
    {
        xpAmount.gameObject.SetActive(true);
        xpAmount.SetAsXPAmount(amount);
        xpAmount.Show();
    }

    public void Show(Vector3 newPosition)
    {
        if(gameObject.activeSelf)
        {
            CanvasController.controller.UpdateChildCanvasWorldCenterPosition(gameObject, newPosition);
            CanvasController.controller.SetElementInsideCanvas(gameObject, rectTransform.rect.width);

            despawner.Show();
            mover.Show();
        }
    }

    private void CheckIfAlreadyActive()
    {
        if (gameObject.activeSelf)
        {
            mover.Stop();
            despawner.Stop();
        }
    }
}
