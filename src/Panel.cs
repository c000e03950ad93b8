/*
 * Base class for menu panels: it activates the panel and, if placeInWorld is set, anchors it to a
 * world position on the canvas. A centred panel keeps its horizontal position. Any other panel is
 * moved to the point and then pushed back inside the canvas, using its content width and an
 * offset. The position is stored so UpdateWorldPosition can redo this after the content changes,
 * waiting until the end of the frame for the new layout.
 */
using System.Collections;
using UnityEngine;

public abstract class Panel : MonoBehaviour
{
    public RectTransform mainRectTransform;
    public RectTransform contentRectTransform;
    public UnityEngine.UI.Button closeButton;
    public bool hideResourceBar;
    public bool placeInWorld;
    public bool horizontalCenter;

    /// <summary>
    /// Stored by Show so later repositioning uses the same anchor.
    /// </summary>
    private Vector3 worldPosition;

    public virtual void Start()
    {
        if (closeButton != null)
        {
            // Subclasses that override Start call base.Start so the close button gets this
            // listener.
            closeButton.onClick.AddListener(MenuController.controller.HidePanels);
        }
    }

    public virtual void Show(Vector3 worldPosition)
    {
        gameObject.SetActive(true);
        this.worldPosition = worldPosition;

        if (placeInWorld)
        {
            if (horizontalCenter)
            {
                CanvasController.controller.UpdateChildCanvasWorldCenterPositionIgnoreHorizontal(gameObject, worldPosition);
            }
            else
            {
                CanvasController.controller.UpdateChildCanvasWorldCenterPosition(gameObject, worldPosition);
                // The offset is a fifth-and-a-bit of the width difference, negated: a 400-wide
                // main rect with 290-wide content gives -(110 / 5.5) = -20.
                CanvasController.controller.SetElementInsideCanvas(gameObject, contentRectTransform.rect.width, -((mainRectTransform.rect.width - contentRectTransform.rect.width) / 5.5f));
            }
        }
    }

    public void UpdateWorldPosition()
    {
        gameObject.SetActive(true);
        // The object is activated first because Unity cannot run a coroutine on an inactive
        // GameObject.
        StartCoroutine(MoveAndSetInsideCanvasRoutine());
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator MoveAndSetInsideCanvasRoutine()
    {
        // Waiting until the end of the frame lets the layout apply size changes before the widths
        // below are read.
        yield return new WaitForEndOfFrame();

        // Horizontally centred panels keep the centring that Show gave them.
        if (horizontalCenter)
        {
            CanvasController.controller.UpdateChildCanvasWorldCenterPositionIgnoreHorizontal(gameObject, worldPosition);
            yield break;
        }
        CanvasController.controller.UpdateChildCanvasWorldCenterPosition(gameObject, worldPosition);
        CanvasController.controller.SetElementInsideCanvas(gameObject, contentRectTransform.rect.width, -((mainRectTransform.rect.width - contentRectTransform.rect.width) / 5.5f));
    }
}
