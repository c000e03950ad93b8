/// <summary>
/// Current, previous and maximum resource counts as integer arrays.
/// </summary>
[System.Serializable]
public class ResourceData
{
    public int[] resources;
    public int[] previousResources;
    public int[] maxResources;

    public ResourceData(int[] startResourceAmount)
    {
        // Six slots are always made; the starting amounts fill from index 0, and any slots left
        // over stay 0.
        resources = new int[6];

        for (int i = 0; i < startResourceAmount.Length; i++)
        {
            resources[i] = startResourceAmount[i];
        }

        previousResources = new int[5];
        // Only the first slot starts with a cap, 1000; the others start at 0.
        maxResources = new int[] { 1000, 0, 0, 0, 0, 0 };
    }

    public ResourceData(int[] resources, int[] previousResources, int[] maxResources)
    {
        // Keeps the given arrays themselves, without copying them.
        this.resources = resources;
        this.previousResources = previousResources;
        this.maxResources = maxResources;
    }
}
