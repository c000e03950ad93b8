/// <summary>
/// Pairs one resource type with an integer amount.
/// </summary>
[System.Serializable]
public class ResourceAmount
{
    public Resource resourceType;
    public int amount;

    public ResourceAmount(Resource resourceType, int amount)
    {
        this.resourceType = resourceType;
        this.amount = amount;
    }
}
