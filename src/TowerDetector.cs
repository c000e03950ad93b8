/*
 * Tracks which buildings with an effect sit inside a sphere trigger, optionally only those whose
 * effect is a Damager, and raises towerDetected on each entry and exit. While selected, it shows
 * the shared range circle and a pooled marker over each tracked tower, redrawing the markers on
 * every change. The radius has a permanent base, originalRadius, which IncreaseRadius raises, and
 * a temporary extra that IncreaseRadiusTemporary sets on top of it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class TowerDetector : MonoBehaviour
{
    public float radius;
    public bool onlyDetectOffensiveTowers;
    public float originalRadius { get; private set; }

    private List<Building> buffedTowers;
    private SphereCollider towerRange;
    private bool selected;

    public delegate void ChangeEvent(Building tower, bool detected);
    public event ChangeEvent towerDetected;

    private void Awake()
    {
        // Captures the inspector radius as the base before any boost is applied.
        originalRadius = radius;
        buffedTowers = new List<Building>();
        towerRange = GetComponent<SphereCollider>();
        towerRange.radius = radius;
    }

    private void OnTriggerEnter(Collider other)
    {
        Building tower = GetBuildingWithEffect(other);

        if (tower != null)
        {
            if (!onlyDetectOffensiveTowers || tower.buildingEffect is Damager)
            {
                buffedTowers.Add(tower);
                // Invoke throws if nothing has subscribed, so a listener must be attached before
                // the first trigger event.
                towerDetected.Invoke(tower, true);

                if (selected)
                {
                    // Markers are indexed by list position and the list just changed, so all are
                    // hidden and redrawn.
                    HideBuffMarkers();
                    ShowBuffMarkers();
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Building detectedTower = GetBuildingWithEffect(other);

        if (detectedTower != null)
        {
            if (!onlyDetectOffensiveTowers || detectedTower.buildingEffect is Damager)
            {
                int index = buffedTowers.FindIndex(tower => tower == detectedTower);
                buffedTowers.RemoveAt(index);
                towerDetected.Invoke(detectedTower, false);

                if (selected)
                {
                    HideBuffMarkers();
                    ShowBuffMarkers();
                }
            }
        }
    }

    public void Select(bool select)
    {
        selected = select;
        // Prunes destroyed towers so that no marker is placed for them.
        RemoveNullTowers();

        // Uses pooled range circle 0, the same one that IncreaseRadiusTemporary resizes.
        var towerRange = AssetPoolHandler.handler.GetTowerRange(0);

        if (selected)
        {
            // bounds.extents.x is the collider's world-space radius, so the object's scale is
            // included.
            towerRange.Activate(TowerRangeType.BufferRange, this.towerRange.bounds.extents.x, transform.position);
            ShowBuffMarkers();
        }
        else
        {
            towerRange.Hide();
            HideBuffMarkers();
        }
    }

    public string GetRangeAsText()
    {
        // Uses the collider's own radius times the display multiplier: 2.5 with multiplier 2 gives
        // "5.00m".
        return (towerRange.radius * PrefabController.controller.rangeAsTextMultiplier).ToString("F2") + "m";
    }

    public void IncreaseRadius(float increaseValue)
    {
        originalRadius += increaseValue;
        // Both values rise, so a later temporary boost builds on the new base.
        radius += increaseValue;
        towerRange.radius = radius;
    }

    public void IncreaseRadiusTemporary(float extraValue)
    {
        // Set from the base rather than added to radius, so repeated calls don't stack: base 5
        // with 1 and then 2 ends at 7.
        radius = originalRadius + extraValue;

        towerRange.radius = radius;
        towerRange.transform.Rotate(Vector3.right);

        if (selected)
        {
            // The shown circle follows the new size only while the detector is selected.
            AssetPoolHandler.handler.GetTowerRange(0).SetRange(towerRange.bounds.extents.x);
        }
    }

    public List<Building> GetBuffedTowers()
    {
        // Sold or destroyed towers never raise an exit, so they are pruned first.
        RemoveNullTowers();
        return buffedTowers;
    }

    private Building GetBuildingWithEffect(Collider collider)
    {
        Building tower = collider.GetComponent<Building>();

        // Only buildings that report an effect are tracked.
        if (tower != null && tower.HasEffect())
        {
            return tower;
        }

        return null;
    }

    private void HideBuffMarkers()
    {
        AssetPoolHandler.handler.InactivateAllTowerBuffMarkers();
    }

    private void ShowBuffMarkers()
    {
        for (int i = 0; i < buffedTowers.Count; i++)
        {
            GameObject buffMarker = AssetPoolHandler.handler.GetTowerBuffMarker(i);
            buffMarker.SetActive(true);
            // Marker i sits over tower i, placed just above the detector's own height.
            buffMarker.transform.position = new Vector3(buffedTowers[i].transform.position.x, gameObject.transform.position.y + 0.011f, buffedTowers[i].transform.position.z);
        }
    }

    private void RemoveNullTowers()
    {
        // Unity's == treats destroyed objects as null, so this also drops towers that have been
        // destroyed.
        buffedTowers.RemoveAll(tower => tower == null);
    }
}
