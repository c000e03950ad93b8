/*
 * Finds the build spots near this object once, a frame after a scan is requested, and keeps a
 * running count of those not occupied by a tower. It broadcasts each new count through
 * buildspotChangeEvent. InitialScan starts the coroutine, which fills the list and subscribes
 * BuildspotChange to every found spot's towerChange event. Select shows or hides pooled markers
 * over the unoccupied detected spots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildspotDetector : MonoBehaviour
{
    public delegate void BuildspotChangeEvent(int emptyBuildspotCount);
    public event BuildspotChangeEvent buildspotChangeEvent;

    public float buildspotDetectionRadius;
    private List<BuildSpot> detectedBuildspots;

    private int emptyBuildspotCount;

    private void Awake()
    {
        detectedBuildspots = new List<BuildSpot>();
    }

    public void InitialScan()
    {
        StartCoroutine(InitialBuildspotDetection());
    }

    public void Select(bool select)
    {
        ShowBuildspotMarkers(select);
    }

    public IEnumerator InitialBuildspotDetection()
    {
        // The overlap query runs only after the current frame has finished.
        yield return new WaitForEndOfFrame();

        // Only colliders on layer 13 are queried, and the BuildSpot on the grandparent transform
        // is skipped so it is never counted.
        int layerMask = 1 << 13;
        BuildSpot parentBuildspot = transform.parent.parent.GetComponent<BuildSpot>();

        foreach (Collider collider in Physics.OverlapSphere(transform.position, buildspotDetectionRadius, layerMask))
        {
            BuildSpot buildspot = collider.GetComponent<BuildSpot>();
            if (buildspot != null && buildspot != parentBuildspot)
            {
                detectedBuildspots.Add(buildspot);
                buildspot.towerChange += BuildspotChange;

                if (!buildspot.IsOccupiedByTower())
                {
                    emptyBuildspotCount += 1;
                }
            }
        }

        // The event is invoked directly, so it needs at least one subscriber by this point or the
        // call throws.
        buildspotChangeEvent(emptyBuildspotCount);
    }

    public int GetNumberOfEmptyBuildspots()
    {
        return emptyBuildspotCount;
    }

    private void BuildspotChange(bool towerAdded)
    {
        // Each towerChange notification from a subscribed spot shifts the stored count by one, and
        // the new total is rebroadcast.
        emptyBuildspotCount += (towerAdded ? 1 : -1);

        buildspotChangeEvent(emptyBuildspotCount);
    }

    private void ShowBuildspotMarkers(bool show)
    {
        for (int i = 0; i < detectedBuildspots.Count; i++)
        {
            // Pooled marker i is paired with detected spot i, so the pool must supply at least as
            // many markers as there are detected spots.
            GameObject buildspotMarker = AssetPoolHandler.handler.GetBuildspotAdditionMarker(i);

            if (show)
            {
                BuildSpot buildspot = detectedBuildspots[i];

                buildspotMarker.SetActive(!buildspot.IsOccupiedByTower());
                // The marker is lifted 0.02 units above the spot's position.
                buildspotMarker.transform.position = new Vector3(buildspot.transform.position.x, buildspot.transform.position.y + 0.02f, buildspot.transform.position.z);
            }
            else
            {
                buildspotMarker.SetActive(false);
            }
        }
    }
}
