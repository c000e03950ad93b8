/*
 * A build spot holds at most one piece of nature and one tower, each kept in its own property, and
 * announces tower changes through the towerChange event. A spot starts inactive; Activate, called
 * directly or through Load, marks it active and hooks Save into the controller's save trigger, and
 * OnDestroy unhooks it. Nature is either created here from a prefab index by SetNature or handed
 * over by PopulateWithNature, and RemoveNature shrinks it away before destroying it. A tower is
 * either built from saved TowerData or assigned as an existing Building, and RemoveTower clears
 * it.
 */
using System.Collections;
using UnityEngine;

public class BuildSpot : MonoBehaviour
{
    public delegate void TowerChange(bool towerAdded);

    public event TowerChange towerChange;

    public int natureType { get; private set; }


    public GameObject nature { get; private set; }

    public Building tower { get; private set; }

    public bool active { get; private set; }

    private void OnDestroy()
    {
        // Removing a handler that was never added, as on a spot that was never activated, leaves
        // the event unchanged.
        GameController.controller.saveTrigger -= Save;
    }

    public void Save()
    {
        GameController.controller.AddBuildspotData(this);
    }

    public void Load()
    {
        var land = GetComponent<Land>();
        if (land != null) Destroy(land); //Buildspot flagged as Land
        Activate();
    }

    public void Activate()
    {
        active = true;
        // Each call adds Save again, so activating a spot twice would make every save trigger
        // record this spot twice.
        GameController.controller.saveTrigger += Save;
    }

    public void Select(bool select)
    {
        // There is one shared marker, so selecting another spot moves it there, and deselecting
        // any spot hides it.
        var marker = AssetPoolHandler.handler.GetBuildspotMarker();
        if (select)
        {
            // The marker sits 0.01 units above the spot's own position.
            marker.transform.position =
                new Vector3(transform.position.x, transform.position.y + 0.01f, transform.position.z);
            marker.SetActive(true);
        }
        else
        {
            marker.SetActive(false);
        }
    }

    public void SetNature(int natureType)
    {
        this.natureType = natureType;
        // The nature prefab becomes a child placed in the spot's local space; natureType must be a
        // valid index into buildSpotNature.
        nature = Instantiate(PrefabController.controller.buildSpotNature[natureType], transform, false);
        // Each spot gets a random spin of 0 to 360 degrees and a uniform scale between 0.7 and
        // 0.9.
        nature.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        var scale = Random.Range(0.7f, 0.9f);
        nature.transform.localScale = new Vector3(scale, scale, scale);
    }

    public void SetTower(TowerData towerData)
    {
        if (towerData != null)
        {
            // Only a non-null TowerData builds a tower, and this overload raises no towerChange
            // event.
            tower = Instantiate(PrefabController.controller.towers[towerData.towerNumber], transform, false);
            tower.Load(towerData.level, towerData.settlerCount, towerData.dayOfPurchase, towerData.upgradedToday);
        }
    }

    public void SetTower(Building tower)
    {
        this.tower = tower;
        // Listeners receive false from this method and true from RemoveTower.
        if (towerChange != null) towerChange(false);
    }

    public void RemoveTower()
    {
        tower = null;
        if (towerChange != null) towerChange(true);
    }

    public void PopulateWithNature(GameObject nature, int natureType)
    {
        this.natureType = natureType;
        this.nature = nature;
    }

    public Resource GetNatureTypeAsResource()
    {
        // Type 3 gives Stone, 4 Metal and 8 Magic; every other value, for example 0, gives Wood.
        if (natureType == 3) return Resource.Stone;

        if (natureType == 4) return Resource.Metal;

        return natureType == 8 ? Resource.Magic : Resource.Wood;
    }


    public bool IsOccupiedByNature()
    {
        return nature != null;
    }

    public bool IsOccupiedByTower()
    {
        return tower != null;
    }

    public void RemoveNature()
    {
        StartCoroutine(RemoveNatureAnimation());
    }

    private IEnumerator RemoveNatureAnimation()
    {
        // The implosion spawns at a quarter of the nature's bounds height above the spot, e.g. 0.5
        // units for a 2-unit-tall object.
        var centerPoint = new Vector3(transform.position.x,
            transform.position.y + 0.5f * (nature.GetComponent<Renderer>().bounds.size.y / 2),
            transform.position.z);
        AssetPoolHandler.handler.SpawnParticleSystem(ParticleSystemAssetType.Implosion, centerPoint);
        var scaleDuration = AssetPoolHandler.handler.GetParticleSystemStartLifetime(ParticleSystemAssetType.Implosion);
        var startScale = nature.transform.localScale;
        CameraShaker.controller.InstantiateZoom();
        // Progress advances by deltaTime divided by the implosion's lifetime, so the shrink lasts
        // exactly that long, e.g. a 0.5 s lifetime takes about 30 frames at 60 fps.
        for (var t = 0f; t < 1; t += Time.deltaTime / scaleDuration)
        {
            nature.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, t);
            yield return null;
        }

        // The nature property is not cleared, but once Unity destroys the object it compares equal
        // to null, so IsOccupiedByNature then returns false.
        Destroy(nature);
        StatisticsController.controller.UpdateAchievementProgress(AchievementType.NatureRemoval, true, 1, 0);
    }
}
