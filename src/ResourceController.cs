/*
 * Tracks six integer resource amounts, each with a cap, indexed by the Resource enum, and mirrors
 * them in the CircularValueRepresentator entries of resourceTexts. Changes go through
 * IncrementResource or UpdateResource, which clamp to the cap, redraw the display with or without
 * animation, and raise resourceChange. IncrementResource also reports the applied amount to
 * StatisticsController, and the overloads that take a position spawn a pooled VisualResourceDiff
 * with a sound. previousResources stores a snapshot of five amounts, so ResetAndFetchDailyDiff can
 * return the change since the last call. Food is drawn inverted against its cap, and is set to
 * zero on a time change where both day and lastDay are false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceController : MonoBehaviour
{   
    /// <summary>
    /// Set by the first Awake, which also keeps the instance across scene loads.
    /// </summary>
    public static ResourceController controller; //used for singelton pattern to access single instance from anywhere

    public delegate void ResourceChange();
    /// <summary>
    /// Raised after every IncrementResource and UpdateResource; MenuController listens to refresh
    /// its price panels.
    /// </summary>
    public event ResourceChange resourceChange;

    public int[] startResourceAmount;
    /// <summary>
    /// When startAmount is set, SetResourceCount reads these entries by resource index, so their
    /// order must match the Resource indices.
    /// </summary>
    public ResourceAmount[] extraStartResourceAmount;
    /// <summary>
    /// Read in Awake; Unity applies serialized inspector values before Awake runs.
    /// </summary>
    public int maxGold;

    private string filePath;

    int[] resources;
    /// <summary>
    /// Upper limits only; increments are clamped to these values, but nothing enforces a lower
    /// bound.
    /// </summary>
    int[] resourcesMax;
    /// <summary>
    /// Amounts at the last daily snapshot; five entries, used by ResetAndFetchDailyDiff.
    /// </summary>
    int[] previousResources;

    /// <summary>
    /// Indexed by resource; entries 0 to 4 and the Food entry must all exist, because Start draws
    /// each of them.
    /// </summary>
    public List<CircularValueRepresentator> resourceTexts;

    private void Awake()
    {
        if (controller == null) //check if there already is a UIController, if not...
        {
            DontDestroyOnLoad(this.gameObject); //this UIController will not be destroyed on Scene load
            controller = this; //set this to UIController 
            resources = new int[6];
            resourcesMax = new int[6];
            // Only gold gets its cap here; the other caps start at 0 until SetResourceCount or
            // SetResourceMax sets them, which clamps any increment to 0.
            resourcesMax[(int)Resource.Gold] = maxGold;
            previousResources = new int[5];
        }
        else if (controller != null) //if there is an instance already... 
        {
            Destroy(this.gameObject); //destroy the one attached to this Game Object.
        }
    }

    private void Start()
    {
        // The first five entries are drawn with color; Food is then redrawn inverted.
        for (int n = 0; n < 5; n++)
        {
            resourceTexts[n].RepresentWithColor(resources[n], resourcesMax[n]);
        }
        resourceTexts[(int)Resource.Food].RepresentInversed(resources[(int)Resource.Food], resourcesMax[(int)Resource.Food]);

        // Hooks food resetting to GameController time changes; GameController must already exist.
        GameController.controller.timeChange += ResetFood;
    }

    public void Load(ResourceData data, bool startAmount = false)
	{
        SetResourceCount(data.resources, data.previousResources, startAmount);
    }

    public void AddExtraStartResourceAmount()
    {
        AddResources(extraStartResourceAmount, false);
    }

    /// <summary>
    /// Copies each amount and redraws it. With startAmount, every index except the last also
    /// reports its amount to statistics, and every index except the first and last gets a cap equal
    /// to the loaded amount plus its extra start amount. For example, 20 loaded plus 10 extra gives
    /// a cap of 30.
    /// </summary>
    public void SetResourceCount(int[] resources, int[] previousResources, bool startAmount = false)
    {
        for (int n = 0; n < resources.Length; n++)
        {
            this.resources[n] = resources[n];
            // Drawn before the cap is raised below, so for that moment the display uses the old
            // cap.
            UpdateRepresentation((Resource)n);

            if (startAmount && n < resources.Length - 1)
            {
                if (n > 0)
                {
                    resourcesMax[n] = resources[n] + extraStartResourceAmount[n].amount;
                }

                StatisticsController.controller.UpdateResourceStats(false, (Resource)n, resources[n]);
            }
        }

        // Copies entry by entry; the input must be no longer than the five-entry field.
        for(int i = 0; i < previousResources.Length; i++)
        {
            this.previousResources[i] = previousResources[i];
        }
    }

    public void ShowFoodResourceCircle(bool show)
    {
        resourceTexts[(int)Resource.Food].gameObject.SetActive(show);
    }

    /// <summary>
    /// Returns the live internal array, not a copy, so callers that write into it change the stored
    /// amounts.
    /// </summary>
    public int[] GetResourceCount()
    {
        return resources;
    }

    public int[] GetResourceMax()
	{
        return resourcesMax;
	}

    public int[] GetPreviousResourceCount()
    {
        return previousResources;
    }

    /// <summary>
    /// Returns the current amount minus the snapshot, then updates the snapshot. For example,
    /// snapshot 40 and current 55 give 15; calling again right away gives 0.
    /// </summary>
    public int[] ResetAndFetchDailyDiff()
    {
        int[] diff = new int[previousResources.Length];

        for(int i = 0; i < previousResources.Length; i++)
        {
            diff[i] = resources[i] - previousResources[i];
            previousResources[i] = resources[i];
        }

        return diff;
    }

    /// <returns>The represented increment.</returns>
    /// <param name="resource">Resource.</param>
    /// <param name="incrementValue">Increment value.</param>
    /// <param name="spendRelated">If set to <c>true</c> spend related.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    public int IncrementResource(Resource resource, int incrementValue, bool spendRelated, bool animated = true)
    {
        // Only the cap is enforced, and the applied amount is returned. For example, 90 with cap
        // 100 plus 25 stores 100 and returns 10; statistics also receive 10. Negative increments
        // are applied in full.
        int old = resources[(int)resource];
        int newResourceValue = Mathf.Min(old + incrementValue, resourcesMax[(int)resource]);
        int representedIncrement = newResourceValue - resources[(int)resource];
        resources[(int)resource] = newResourceValue;

        StatisticsController.controller.UpdateResourceStats(spendRelated, resource, representedIncrement);

        if (animated)
        {
            UpdateRepresentationAnimated(resource, old);
        }
        else
        {
            // Stops any running animation first so that it cannot later overwrite the value drawn
            // now.
            UpdateRepresentation(resource, true);
        }

        resourceChange();

        return representedIncrement;
    }

    /// <param name="resource">Resource.</param>
    /// <param name="incrementValue">Increment value.</param>
    /// <param name="spendRelated">If set to <c>true</c> spend related.</param>
    /// <param name="worldPosition">World position.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    public void IncrementResource(Resource resource, int incrementValue, bool spendRelated, Vector3 worldPosition, float delay = 0, bool animated = true)
    {
        // The popup shows the clamped amount. A positive delay defers the popup through a
        // coroutine, while the stored value changes at once.
        int representedIncrement = IncrementResource(resource, incrementValue, spendRelated, animated);

        if(delay > 0)
        {
            StartCoroutine(SpawnVisualResourceDiffWithDelay(new ResourceAmount(resource, representedIncrement), true, worldPosition, delay));
        }
        else
        {
            SpawnVisualResourceDiff(new ResourceAmount(resource, representedIncrement), true, worldPosition);
        }
    }

    /// <summary>
    /// Same clamping as IncrementResource, but nothing goes to statistics, and the event is raised
    /// before the display animates.
    /// </summary>
    public void UpdateResource(Resource resource, int incrementValue)
    {
        int old = resources[(int)resource];

        resources[(int)resource] = Mathf.Min(old + incrementValue, resourcesMax[(int)resource]);

        resourceChange();

        UpdateRepresentationAnimated(resource, old);
    }

    /// <summary>
    /// The current amount is left as is even if it is above the new cap; the next positive
    /// increment then brings it down to the cap.
    /// </summary>
    public void SetResourceMax(ResourceAmount resourceMax)
    {
        int old = resourcesMax[(int)resourceMax.resourceType];
        resourcesMax[(int)resourceMax.resourceType] = resourceMax.amount;

        UpdateMaxRepresentationAnimated(resourceMax.resourceType, old);
    }

    /// <summary>
    /// The popup shows the amount as requested, even if the cap cut the stored increase short.
    /// </summary>
    public void AddResource(ResourceAmount resourceAmount, Vector3 visualPosition)
    {
        IncrementResource(resourceAmount.resourceType, resourceAmount.amount, false);
        SpawnVisualResourceDiff(resourceAmount, true, visualPosition);
    }

    public void AddResources(ResourceAmount[] resourceAmounts, bool spendRelated)
    {
        foreach (var resourceAmount in resourceAmounts)
        {
            IncrementResource(resourceAmount.resourceType, resourceAmount.amount, spendRelated);
        }
    }

    /// <summary>
    /// Returns the pooled popup so the caller can keep working with it.
    /// </summary>
    public VisualResourceDiff AddResources(System.Collections.Generic.List<ResourceAmount> resourceAmounts, Vector3 visualPosition, bool spendRelated)
    {
        foreach (var resourceAmount in resourceAmounts)
        {
            IncrementResource(resourceAmount.resourceType, resourceAmount.amount, spendRelated);
        }

        return SpawnVisualResourceDiff(resourceAmounts.ToArray(), true, visualPosition);
    }

    public VisualResourceDiff AddResources(ResourceAmount[] resourceAmounts, Vector3 visualPosition, bool spendRelated)
    {
        foreach (var resourceAmount in resourceAmounts)
        {
            IncrementResource(resourceAmount.resourceType, resourceAmount.amount, spendRelated);
        }

        return SpawnVisualResourceDiff(resourceAmounts, true, visualPosition);
    }

    /// <summary>
    /// The loss is negated and counted as spending, the gain is not; the popup shows both and plays
    /// the neutral sound.
    /// </summary>
    public void ExchangeResources(ResourceAmount loss, ResourceAmount gain, Vector3 visualPosition)
    {
        IncrementResource(loss.resourceType, -loss.amount, true);
        IncrementResource(gain.resourceType, gain.amount, false);
        SpawnVisualResourceDiff(loss, gain, visualPosition);
    }

    /// <summary>
    /// Passing add as false makes the popup use the negative sound.
    /// </summary>
    public void RemoveResources(ResourceAmount[] resourceAmount, Vector3 visualPosition)
    {
        RemoveResources(resourceAmount);
        SpawnVisualResourceDiff(resourceAmount, false, visualPosition);
    }

    public void RemoveResources(ResourceAmount[] resourceAmount)
    {
        for (int i = 0; i < resourceAmount.Length; i++)
        {
            IncrementResource(resourceAmount[i].resourceType, - resourceAmount[i].amount, true);
        }
    }

    /// <summary>
    /// Goes through UpdateResource, so this removal is not recorded in statistics.
    /// </summary>
    public void RemoveResource(ResourceAmount resourceAmount)
    {
        UpdateResource(resourceAmount.resourceType, -1 * resourceAmount.amount);
    }

    /// <summary>
    /// True while food is below its cap; reaching the cap means no food is available.
    /// </summary>
    public bool IsFoodAvailable()
    {
        return resources[(int)Resource.Food] < resourcesMax[(int)Resource.Food];
    }

    /// <summary>
    /// Determines whether the resource is available.
    /// </summary>
    /// <returns><c>true</c> if this instance is resource available the specified resourceRequest; otherwise, <c>false</c>.</returns>
    /// <param name="resourceRequest">Resource request.</param>
    public bool IsResourceAvailable(ResourceAmount resourceRequest)
    {
        // An amount equal to the request counts as available.
        return resources[(int)resourceRequest.resourceType] >= resourceRequest.amount;
    }

    /// <summary>
    /// Returns false at the first shortfall; an empty request returns true.
    /// </summary>
    public bool AreResourcesAvailable(ResourceAmount[] resourceRequest)
    {
        for (int i = 0; i < resourceRequest.Length; i++)
        {
            if (!IsResourceAvailable(resourceRequest[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns one flag per request, in the same order as the input.
    /// </summary>
    public bool[] CheckResourceAvailability(ResourceAmount[] resourceRequest)
    {
        bool[] result = new bool[resourceRequest.Length];

        for (int i = 0; i < resourceRequest.Length; i++)
        {
            result[i] = IsResourceAvailable(resourceRequest[i]);
        }

        return result;
    }

    /// <summary>
    /// Only a time change with both flags false resets food, and it does so without statistics and
    /// without raising resourceChange.
    /// </summary>
    private void ResetFood(bool day, bool lastDay)
    {
        if (!day && !lastDay)
        {
            resources[(int)Resource.Food] = 0;
            UpdateRepresentation(Resource.Food);
        }
    }

    private void UpdateRepresentation(Resource resource, bool stopCurrentAnimatedUpdate = false)
    {
        if(stopCurrentAnimatedUpdate)
		{
            resourceTexts[(int)resource].StopCurrentUpdateAnimation();
        }

        if (resource == Resource.Food)
		{
            resourceTexts[(int)resource].RepresentInversed(resources[(int)resource], resourcesMax[(int)resource]);
        }
		else 
		{
            resourceTexts[(int)resource].RepresentWithColor(resources[(int)resource], resourcesMax[(int)resource]);
        }
    }

    private void UpdateRepresentationAnimated(Resource resource, int oldValue)
    {
        // The Food flag tells the display to animate inverted.
        resourceTexts[(int)resource].UpdateAnimated(resource == Resource.Food, oldValue, resources[(int)resource], resourcesMax[(int)resource]);
    }

    private void UpdateMaxRepresentationAnimated(Resource resource, int oldValue)
    {
        resourceTexts[(int)resource].UpdateMaxAnimated(resource == Resource.Food, resources[(int)resource], resourcesMax[(int)resource], oldValue);
    }

    /// <summary>
    /// Spawns the visual resource diff.
    /// </summary>
    /// <returns>The visual resource diff.</returns>
    /// <param name="diff">Diff.</param>
    /// <param name="add">If set to <c>true</c> add.</param>
    /// <param name="worldPosition">World position.</param>
    private VisualResourceDiff SpawnVisualResourceDiff(ResourceAmount[] diff, bool add, Vector3 worldPosition)
    {
        // Takes a popup from AssetPoolHandler's pool; add chooses the positive or negative sound.
        VisualResourceDiff visualResourceDiff = AssetPoolHandler.handler.GetNextVisualResourceDiff();

        visualResourceDiff.SetVisualDiff(diff, add);
        visualResourceDiff.Show(worldPosition);

        AudioHandler.handler.PlayResourceChangeSound(add ? SituationalAudioType.positive : SituationalAudioType.negative, worldPosition);

        return visualResourceDiff;
    }

    private void SpawnVisualResourceDiff(ResourceAmount diff, bool add, Vector3 worldPosition)
    {
        VisualResourceDiff visualResourceDiff = AssetPoolHandler.handler.GetNextVisualResourceDiff();

        visualResourceDiff.SetVisualDiff(diff, add);
        visualResourceDiff.Show(worldPosition);

        AudioHandler.handler.PlayResourceChangeSound(add ? SituationalAudioType.positive : SituationalAudioType.negative, worldPosition);
    }

    private void SpawnVisualResourceDiff(ResourceAmount loss, ResourceAmount gain, Vector3 worldPosition)
    {
        VisualResourceDiff visualResourceDiff = AssetPoolHandler.handler.GetNextVisualResourceDiff();

        visualResourceDiff.SetVisualDiff(loss, gain);
        visualResourceDiff.Show(worldPosition);

        AudioHandler.handler.PlayResourceChangeSound(SituationalAudioType.neutral, worldPosition);
    }

    /// <summary>
    /// Waits delay seconds, then plays a sound and spawns the popup.
    /// </summary>
    IEnumerator SpawnVisualResourceDiffWithDelay(ResourceAmount diff, bool add, Vector3 worldPosition, float delay)
    {
        yield return new WaitForSeconds(delay);

        AudioHandler.handler.PlayResourceChangeSound(add ? SituationalAudioType.positive : SituationalAudioType.negative, worldPosition);

        SpawnVisualResourceDiff(diff, add, worldPosition);
    }
}
