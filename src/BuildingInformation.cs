/*
 * Shows one settler icon per allowed settler for a building, with the first icons filled to match
 * the current count. The panel is visible only at night while the building is not selected.
 * SetSettlerMaxAmount grows or shrinks the icon list, and SetCurrentNumberOfSettlers fills the
 * icons by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingInformation : MonoBehaviour {

    public SettlerIcon settlerIconPrefab;
    private List<SettlerIcon> settlerIcons;
    private RectTransform rect;

    private void Awake()
    {
        settlerIcons = new List<SettlerIcon>();
        rect = (RectTransform)transform;

        // Show(false) means nothing is selected, so the panel starts visible only if it is night.
        Show(false);
    }

	
	public void SetCurrentNumberOfSettlers(int count)
    {
        for (int i = 0; i < settlerIcons.Count; i++)
        {
            // Example: with 5 icons and count 2, icons 0 and 1 are filled and icons 2 to 4 are
            // emptied.
            settlerIcons[i].Fill(i < count);
        }
    }

    public void SetSettlerMaxAmount(int max)
    {
        int difference = max - settlerIcons.Count;

        if(difference < 0)
        {
            // Runs -difference times, removing icons from the end; for max 2 with 5 icons it
            // removes three.
            for (int i = difference; i < 0; i++)
            {
                SettlerIcon lastIcon = settlerIcons[settlerIcons.Count - 1];
                settlerIcons.RemoveAt(settlerIcons.Count - 1);

                Destroy(lastIcon.gameObject);
            }
        }
        else
        { 
            for (int i = 0; i < difference; i++)
            {
                SettlerIcon newIcon = Instantiate(settlerIconPrefab, gameObject.transform);
                newIcon.Fill(false);
                settlerIcons.Add(newIcon);
            }
        } 

        if (gameObject.activeSelf)
        {
            // Coroutines cannot start on an inactive object, so the panel is only clamped into the
            // canvas, at the end of the frame, while it is shown.
            StartCoroutine(SetElementInsideCanvas());
        }
    }

    public void Show(bool select)
    {
        bool show = !select && GameController.controller.GetTime() == TimeOfDay.Night;
        gameObject.SetActive(show);
    }

    IEnumerator SetElementInsideCanvas()
    {
        yield return new WaitForEndOfFrame();
        CanvasController.controller.SetElementInsideCanvas(gameObject, rect.rect.width);
    }
}
