/*
 * Pops up a level image at a world position, kept inside the canvas. It is attached to the canvas
 * and hidden in Start, and each call restarts its despawn, move and scale animations.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualLevelText : MonoBehaviour {

    public Image levelImage;
    public Despawner despawner;
    public CanvasElementMover mover;
    public Scaler scaler;

    private void Start()
    {
        CanvasController.controller.AddChildToCanvasWorldCenter(gameObject, Vector3.zero, false);
        gameObject.SetActive(false);
    }

    public void ShowLevelText(Sprite levelSprite, Vector3 worldPosition)
    {
        // A popup that is already showing has its despawn and move stopped so the calls below can
        // restart them.
        if(gameObject.activeSelf)
        {
            despawner.Stop();
            mover.Stop();
        }


        gameObject.SetActive(true);
        levelImage.sprite = levelSprite;

        CanvasController.controller.UpdateChildCanvasWorldCenterPosition(gameObject, worldPosition);
        CanvasController.controller.SetElementInsideCanvas(gameObject, gameObject.GetComponent<RectTransform>().rect.width);


        despawner.Show();
        mover.Show();
        scaler.Scale(false);

    }
}
